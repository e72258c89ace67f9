/*
 * Lists the six store product identifiers in a static array; GetTotalNumberOfPackage returns the
 * array length, which is 6 for this list.
 */
using UnityEngine;

namespace Plugins.Purchase {
    public class ProductKeys {
		
		public static readonly string[] PackageSet = 
		{  "com.pelsalix.leevsmonster.package1","com.pelsalix.leevsmonster.package2", 
			"com.pelsalix.leevsmonster.package3", "com.pelsalix.leevsmonster.package4", 
			"com.pelsalix.leevsmonster.package5", "com.pelsalix.leevsmonster.package6"
		};

		public static int GetTotalNumberOfPackage(){
			return PackageSet.Length;
		}
    }
}

/*
 * Holds one store product's name and price strings. These are filled in after construction, and a
 * registered callback is notified once all three values are present. PurchaseItemJson carries the
 * same fields as public strings, so a parsed record can go to SetValue, which forwards them to the
 * three-string overload. The expected order is: construct by id, register with
 * ValueUpdateDelegate, then call SetValue.
 */
using UnityEngine;
using Plugins.Json;

namespace Plugins.Purchase {
    public class PurchaseItemJson {
        public string id;
        public string displayName;
        public string dollarSign;
        public string dollar;
    }

    public class PurchaseItem {
        public readonly string id;

        private string _displayName;
        private string _dollarSign;
        private string _dollar;
        private bool _dataRetrieved;
        private System.Action del;


        protected internal PurchaseItem(string id) {
            this.id = id;
        }

        public string displayName { get {
            return _displayName;
        } }

        public string dollarSign {
            get {
                return _dollarSign;
            }
        }

        public string dollar {
            get {
                return _dollar;
            }
        }

        public bool dataRetrieved {
            get {
                return _dataRetrieved;
            }
        }

        /// <summary>
        /// Strips "Coin", plus signs and spaces before parsing, so a display name of "+ 500 Coin"
        /// yields 500. A null or empty name yields 0, and any other leftover text makes int.Parse
        /// throw.
        /// </summary>
        public int coinValue { get {
            if (string.IsNullOrEmpty(displayName))
                return 0;
            return int.Parse(displayName.Replace("Coin", string.Empty).Replace("+", string.Empty).Replace(" ", string.Empty));
        } }

        protected internal void SetValue(PurchaseItemJson item) {
            SetValue(item.displayName, item.dollarSign, item.dollar);
        }

        protected internal void SetValue(string displayName, string dollarSign, string dollar) {
            _displayName = displayName;
            _dollarSign = dollarSign;
            _dollar = dollar;
            
            // The callback fires only when all three values are non-null, and it fires again on
            // every later complete SetValue. A callback registered after completion waits for the
            // next SetValue.
            if (this.displayName != null && this.dollarSign != null && this.dollar != null) {
                _dataRetrieved = true;
                if (del != null)
                    del();
            }
        }

        protected internal void ValueUpdateDelegate(System.Action del) {
            this.del = del;
        }
        public override string ToString() {
            return string.Format("[InAppPurchase: ]\n{0}", JsonInterface.SerializeObject(this, true));
        }
    }
}

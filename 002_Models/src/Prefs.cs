/*
 * Stores values in PlayerPrefs as encrypted strings. Each write turns the value into text and
 * appends the separator and two random four-digit numbers. It then encrypts the result with
 * Rijndael in ECB mode with PKCS7 padding and stores it as Base64. Each read reverses these steps,
 * keeps the text before the first separator and parses it, giving 0 or false when parsing fails.
 * Callers such as CoinManager check HasKey before reading.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;

public class Prefs {
	
	/// <summary>
	/// Its UTF-8 bytes are the cipher key, so it must be 16, 24 or 32 bytes long.
	/// </summary>
	private const string KEY = "REPLACE-WITH-32-CHAR-SECRET-KEY!";
	/// <summary>
	/// Separates a value from its random suffix; a value that itself contains this text would be
	/// cut at that point when read.
	/// </summary>
	private const string PREFIX = "{[--[{--";

	private static string EncryptData(string toEncrypt)
	{
		byte[] keyArray = System.Text.UTF8Encoding.UTF8.GetBytes(KEY);
		byte[] toEncryptArray = System.Text.UTF8Encoding.UTF8.GetBytes(toEncrypt);

		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = keyArray;
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.PKCS7;

		ICryptoTransform cTransform = rDel.CreateEncryptor();
		byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

		return System.Convert.ToBase64String(resultArray, 0, resultArray.Length);
	}

	private static string DecryptData(string toDecrypt)
	{
		byte[] keyArray = UTF8Encoding.UTF8.GetBytes(KEY);
		byte[] toDecryptArray = Convert.FromBase64String(toDecrypt);

		RijndaelManaged rDel = new RijndaelManaged();
		rDel.Key = keyArray;
		rDel.Mode = CipherMode.ECB;
		rDel.Padding = PaddingMode.PKCS7;

		ICryptoTransform cTransform = rDel.CreateDecryptor();
		byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);

		return UTF8Encoding.UTF8.GetString(resultArray);
	}

	private static string PrefixAdd(string str)
	{
		// Integer Random.Range gives 1000 to 9998, so the suffix is always eight digits. It makes
		// the same value encrypt to different text on each save, since ECB alone turns equal input
		// into equal output.
		return str + PREFIX + UnityEngine.Random.Range(1000,9999).ToString("D") + UnityEngine.Random.Range(1000,9999).ToString("D");
	}

	private static string PrefixRemove(string str)
	{
		// Keeps only the text before the first separator.
		string[] items = str.Split(new string[]{ PREFIX },StringSplitOptions.None);
		return items[0];
	}

    public static void SetInt(string key, int value)
    {
		string data = value.ToString("D");
		
		data = PrefixAdd(data);
		string crypt = EncryptData(data);

		PlayerPrefs.SetString(key,crypt);
    }

	public static int GetInt(string key)
	{
		string crypt = PlayerPrefs.GetString(key);
		string data = DecryptData(crypt);
		data = PrefixRemove(data);

		int val = 0;
		// A value saved as another type, such as a bool's True, fails to parse and reads as 0.
		if(int.TryParse(data,out val))
		{
			return val;
		}
		else
		{
			return 0;
		}
	}

	public static void SetFloat(string key, float value)
	{
		// The R round-trip format keeps every digit, so the float reads back unchanged.
		string data = value.ToString("R");
		
		data = PrefixAdd(data);
		string crypt = EncryptData(data);
		
		PlayerPrefs.SetString(key,crypt);
	}

	public static float GetFloat(string key)
	{
		string crypt = PlayerPrefs.GetString(key);
		string data = DecryptData(crypt);
		data = PrefixRemove(data);

		float val = 0;
		if(float.TryParse(data,out val))
		{
			return val;
		}
		else
		{
			return 0;
		}
	}
	
	public static void SetString(string key, string value)
	{
		string data = PrefixAdd(value);
		string crypt = EncryptData(data);
		PlayerPrefs.SetString(key,crypt);
	}
	
	public static string GetString(string key)
	{
		string crypt = PlayerPrefs.GetString(key);
		string data = DecryptData(crypt);
		data = PrefixRemove(data);
		return data;
	}

	public static void SetBool(string key, bool value)
	{
		// bool.ToString gives True or False, and bool.TryParse reads either back.
		string data = value.ToString();

		data = PrefixAdd(data);
		
		string crypt = EncryptData(data);
		PlayerPrefs.SetString(key,crypt);
	}

	public static bool GetBool(string key)
	{
		string crypt = PlayerPrefs.GetString(key);
		string data = DecryptData(crypt);
		data = PrefixRemove(data);

		bool ret = false;
		if(bool.TryParse(data,out ret))
			return ret;
		else
			return false;
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}

	/// <summary>
	/// Deletes only the keys listed in SaveKey.AllKeys, not every PlayerPrefs entry.
	/// </summary>
	public static void DeleteAll()
	{
		string[] keys = ResourcesManager.SaveKey.AllKeys();
		foreach(string key in keys)
		{
			DeleteKey(key);
		}
	}

	/// <summary>
	/// Writes pending PlayerPrefs changes to disk.
	/// </summary>
	public static void Save()
	{
		PlayerPrefs.Save();
	}
}

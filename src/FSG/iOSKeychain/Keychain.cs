/*
 * Static key-value store in which every read returns an empty string for any key, while writes and
 * deletes do nothing.
 */
using System;
using UnityEngine;

namespace FSG.iOSKeychain
{
	public static class Keychain
	{
		static Keychain()
		{
		}

		public static string GetValue(string key)
		{
			try
			{
				return string.Empty;
			}
			catch (Exception e)
			{
				Debug.Log("===== Keychain get Exception:");
				Debug.LogException(e);
				return string.Empty;
			}
		}

		public static void SetValue(string key, string value)
		{
		}
	
		public static void DeleteValue(string key)
		{
		}
	}
}

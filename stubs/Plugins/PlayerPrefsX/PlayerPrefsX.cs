// Stand-in for the PlayerPrefsX script: int arrays kept in UnityEngine.PlayerPrefs as comma-separated strings.
using System;
using UnityEngine;

public static class PlayerPrefsX
{
	public static bool SetIntArray(string key, int[] intArray)
	{
		PlayerPrefs.SetString(key, string.Join(",", intArray));
		return true;
	}

	public static int[] GetIntArray(string key)
	{
		string text = PlayerPrefs.GetString(key, string.Empty);
		if (text.Length == 0)
		{
			return new int[0];
		}
		return Array.ConvertAll(text.Split(','), int.Parse);
	}
}

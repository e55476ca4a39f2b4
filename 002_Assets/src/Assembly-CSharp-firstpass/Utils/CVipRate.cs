/*
 * Serializable record pairing a yaku name with an integer rate.
 */
using UnityEngine;

[System.Serializable]
public class CVipRate
{
	public string yaku;		// 役の名前
	public int rate;		// 出る確率
}

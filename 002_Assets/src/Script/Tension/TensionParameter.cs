/*
 * Serializable holders for tension tables edited in the inspector: one holds five weights for
 * tension changes keyed by ERate, and one holds a named float rate.
 */
using UnityEngine;


[System.Serializable]
public class CAvatarTensionRate
{
	public enum ERate
	{
		eStay = 0,
		eUp,
		eDoubleUp,
		eDown,
		eDoubleDown,
		eMax
	}
	public string name = string.Empty;
	public int stay = 0;
	public int up = 0;
	public int dup = 0;
	public int down = 0;
	public int ddown = 0;
	
	public int Total {
		get {
			return stay + up + dup + down + ddown;
		}
	}
	
	/// <summary>
	/// Returns the weight for an ERate number; eMax or any other unmatched number yields 0.
	/// </summary>
	public int Rate (int no) {
		int value = 0;
		switch(no) {
		case (int)ERate.eStay:
			value = stay;
			break;
		case (int)ERate.eUp:
			value = up;
			break;
		case (int)ERate.eDoubleUp:
			value = dup;
			break;
		case (int)ERate.eDown:
			value = down;
			break;
		case (int)ERate.eDoubleDown:
			value = ddown;
			break;
		}
		return value;
	}
}

[System.Serializable]
public class CTensionStockRate
{
	public string name;
	public float rate;
}

/*
 * Component holding one string, parentParts, empty by default.
 */
using UnityEngine;


public class EffectParameter:MonoBehaviour {
	public string parentParts = string.Empty;
}

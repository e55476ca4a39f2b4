/*
 * Passes taps on the sprite's collider to the MonsterFeces that registered itself in Awake, and
 * does nothing when none is set.
 */
using UnityEngine;

public class MonsterFecesCollider : MonoBehaviour
{
	private MonsterFeces mParentScript;

	public MonsterFeces ParentScript
	{
		get
		{
			return mParentScript;
		}
		set
		{
			mParentScript = value;
		}
	}

	public void Cleaning(Transform point)
	{
		if ( mParentScript != null ) {
			mParentScript.Cleaning(point);
		}
	}
}

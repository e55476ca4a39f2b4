/*
 * Tracks progress through a duration as a value from 0 to 1. Set starts it and Update adds clamped
 * time.
 */
using UnityEngine;


public struct TimeLerp
{
	private float time;
	private float elapsedTime;
	public float Value
	{
		get
		{
			// A zero or negative duration gives 0 and avoids dividing by zero; for example, time 2
			// with 0.5 elapsed gives 0.25.
			if( Float.Le( time, 0.0f ) )
			{
				return 0.0f;
			}
			else if( Float.Ge( elapsedTime, time ) )
			{
				return 1.0f;
			}
			else
			{
				return elapsedTime / time;
			}
		}
	}
	public void Set( float time_ )
	{
		time        = time_;
		elapsedTime = 0.0f;
	}
	public void Update( float deltaTime )
	{
		elapsedTime = Mathf.Min( elapsedTime + deltaTime, time );
	}
    // timeを超えた時点で終了扱い
	public bool IsEnd()
	{
		return ( Float.Eq( time, elapsedTime ) );
	}
}

/*
 * Debug page that shows the time left until EventManager's next event start and offers a button to
 * start an event now. The do/while(false) lets break skip all drawing when no EventManager exists.
 */
using System;
using UnityEngine;

/// <summary>
/// 書いてあるまんま.
/// </summary>
public class EventDebugger : ZDDebugger {
    //---------------------------------------------------------
	// ZDDebugger
	//---------------------------------------------------------
	public override void DebugDraw() {
		do
		{
			if (EventManager.Instance == null)  break;
            if (EventManager.Instance.IsSetTime)
            {
                // Negative once StartTime has passed. For example, 90 seconds left shows 00:01:30
                // and 90, and the int cast truncates fractions toward zero.
                TimeSpan mRestTime = EventManager.Instance.StartTime - DateTime.Now;
                GUILayout.Box("Next Event: " + mRestTime.ToString(), GUILayout.Height(25));                
                int time = (int)mRestTime.TotalSeconds;
                GUILayout.Box("TotalSeconds: " + time.ToString(), GUILayout.Height(25));                
            }
            // Shown whether or not a start time is set.
            if (GUILayout.Button("Start Event", GUILayout.Height(50)))
            {
                EventManager.Instance.StartEvent();
            }
		} while( false );
	}
}

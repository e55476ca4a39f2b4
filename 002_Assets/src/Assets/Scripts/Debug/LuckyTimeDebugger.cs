/*
 * Draws two buttons that add 10 or 100 to the lucky-time controller's time through AddTime, and
 * does nothing while LuckyTimeController.Instance is null.
 */
using UnityEngine;

public class LuckyTimeDebugger : ZDDebugger {

    public LuckyTimeDebugger() {}

    public override void DebugDraw() {
        if( GUILayout.Button( "Add Time 10", GUILayout.Height( 50.0f))) {
            if( LuckyTimeController.Instance != null) {
                LuckyTimeController.Instance.AddTime( 10.0f);
            }
        }
        if( GUILayout.Button( "Add Time 100", GUILayout.Height( 50.0f)) ) {
            if (LuckyTimeController.Instance != null) {
                LuckyTimeController.Instance.AddTime(100.0f);
            }
        }
    }
}

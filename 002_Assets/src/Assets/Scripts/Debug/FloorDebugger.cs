/*
 * Draws an in-game floor debug panel with Unity's GUILayout, so DebugDraw has to run during the
 * GUI pass each frame. While mFloorCtrl is null, a picker lists ordinary floors and then
 * monster-room floors. Picking one switches to a detail view with the floor name, monster-room
 * controls for type-4 floors, and a Back button that clears the selection. The picker's scroll
 * view and the feces list share the inherited mScrollPosition.
 */
using UnityEngine;

public class FloorDebugger : ZDDebugger {

    FloorController mFloorCtrl = null;

    public FloorDebugger() {}

    public override void DebugDraw() {
        if( mFloorCtrl == null ) {
            mScrollPosition =  GUILayout.BeginScrollView( mScrollPosition, GUILayout.Width( 300.0f), GUILayout.Height( 300.0f));
            // Floors where CheckFloorType(4) is false go in the scrolled list; the type-4 floors
            // are listed separately below the Monster Room label.
            foreach( FloorController floor in FloorManager.FloorList.Values ) {
                if( floor != null && !floor.CheckFloorType( 4) ) {
                    string name = string.Format( "{0:D}F Lv.{1:D} {2:S}", floor.DispFloor, floor.FloorLevel, floor.FloorName);
                    if( GUILayout.Button( name, GUILayout.Height( 50.0f))) {
                        mFloorCtrl = floor;
                        break;
                    }
                }
            }
            GUILayout.EndScrollView();
            GUILayout.Label( "Monster Room");
            foreach( FloorController floor in FloorManager.FloorList.Values ) {
                if( floor != null && floor.CheckFloorType( 4) ) {
                    string name = string.Format( "MonsterRoom {0:S}", floor.FloorName);
                    if( GUILayout.Button( name, GUILayout.Height( 50.0f))) {
                        // Keeps a floor already picked from the first list in this same frame
                        // rather than overwriting it.
                        if( mFloorCtrl == null ) {
                            mFloorCtrl = floor;
                        }
                        break;
                    }
                }
            }
        }
        else {
            string name = mFloorCtrl.FloorName;
            GUILayout.Label( name);
            // Only type-4 floors get the extra controls, and DebugMonsterRoom depends on this
            // check because it treats the selected floor as a MonsterRoomController.
            if( mFloorCtrl.CheckFloorType( 4) ) {
                DebugMonsterRoom();
            }
            if( GUILayout.Button( "Back", GUILayout.Height( 50.0f))) {
                mFloorCtrl = null;
            }
        }
    }

    void DebugMonsterRoom() {
        var controller = mFloorCtrl as MonsterRoomController;
        GUILayout.BeginHorizontal( "label");
        int width = Screen.width / 4;

        // The four buttons pass PlacementFeces codes 0 to 3, in the order Food, Enter, Service,
        // Retail, and each button is a quarter of the screen width.
        if( GUILayout.Button( "Food", GUILayout.Width( width), GUILayout.Height( 40.0f))) {
            controller.PlacementFeces( 0);
        }
        if( GUILayout.Button( "Enter", GUILayout.Width( width), GUILayout.Height( 40.0f))) {
            controller.PlacementFeces( 1);
        }
        if( GUILayout.Button( "Service", GUILayout.Width( width), GUILayout.Height( 40.0f))) {
            controller.PlacementFeces( 2);
        }
        if( GUILayout.Button( "Retail", GUILayout.Width( width), GUILayout.Height( 40.0f))) {
            controller.PlacementFeces( 3);
        }
        GUILayout.EndHorizontal();
        mScrollPosition = GUILayout.BeginScrollView( mScrollPosition, GUILayout.Width( 300.0f), GUILayout.Height( 300.0f));
        foreach( MonsterFeces feces in controller.FecesPointObject ) {
            if( feces != null ) {
                string text = string.Empty;
                text = "OutBreakTime: " + feces.OutBreakTime.ToString();
                GUILayout.Label( text);
                System.DateTime changeTime = feces.ChangeTime();
                System.TimeSpan span = changeTime - System.DateTime.Now;
                // Whole days come from truncating TotalDays, and the rest come from the Hours,
                // Minutes and Seconds components without padding, so 1 day 2 h 3 min 4 s reads
                // "Change 1Days2:3:4"; past change times give negative parts.
                text = string.Format( "Change {0}Days{1}:{2}:{3}", (int)span.TotalDays, span.Hours, span.Minutes, span.Seconds);
                GUILayout.Label( text);
                text = "Change Coin";
                if( GUILayout.Button( text, GUILayout.Height( 50.0f) ) ) {
                    feces.DebugChangeCoin();
                }
            }
        }
        GUILayout.EndScrollView();
    }
}

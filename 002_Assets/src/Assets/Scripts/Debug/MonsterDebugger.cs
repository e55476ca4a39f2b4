/*
 * Draws an in-game monster debug panel with Unity's GUILayout. While mMonsterCtrl is null, it
 * lists every monster with a select button and two debug toggles. After a pick it shows rows of
 * that monster's stats; most rows have up and down buttons that call the controller's Add/Sub
 * methods with a per-row step, plus a button that cycles the step. The step sizes and the chosen
 * evolution and growth indices live in fields, so they survive Back and apply to the next monster
 * picked. GetGrowTypeName turns the indices 0 to 3 into the labels of every four-column row.
 */
using UnityEngine;

public class MonsterDebugger : ZDDebugger {

    /// <summary>
    /// Selected monster; null means the list view is drawn.
    /// </summary>
    MonsterController mMonsterCtrl = null;
    /// <summary>
    /// Step sizes for the Exp, help, request-help, tension, evolution and growth rows, each cycling
    /// through 1, 10, 100 and 1000.
    /// </summary>
    int mExpValue = 1;
    int mHelpCountValue = 1;
    int mRequestHelpCountValue = 1;
    int mTensionValue = 1;
    int mEvolutionPointValue = 1;
    int mGrowthExpValue = 1;

    /// <summary>
    /// Which of the four types, 0 to 3, the evolution and growth edit rows act on; both start at
    /// Food.
    /// </summary>
    int mEvolutionPointIndex = 0;
    int mGrowthExpIndex = 0;

    public MonsterDebugger() {}

    public override void DebugDraw() {
        if( mMonsterCtrl == null ) {
            // Each monster gets one row: a name button that selects it, followed by the Debug and
            // None Rest toggles.
            foreach( MonsterController controller in MonsterManager.gameObjectList.Values ) {
                if( controller != null ) {
                    GUILayout.BeginHorizontal( "label");
                    string name = string.Format( "Lv.{0:D} {1:S} {2:S}", controller.Level, controller.MonsterName, controller.RaceName);
                    if( GUILayout.Button( name, GUILayout.Height( 50.0f))) {
                        mMonsterCtrl = controller;
                        break;
                    }
                    // The labels show the current flag as True or False; Debug toggles through
                    // DebugMode, while None Rest flips the field directly.
                    if( GUILayout.Button( "Debug " + controller.isDebug, GUILayout.Height( 50.0f))) {
                        controller.DebugMode( !controller.isDebug);
                    }
                    if( GUILayout.Button( "None Rest " + controller.isDebugNoneRest, GUILayout.Height( 50.0f))) {
                        controller.isDebugNoneRest = !controller.isDebugNoneRest;
                    }
                    GUILayout.EndHorizontal();
                }
            }
        }
        else {
            // 描画関連
            string upButtonText = "up";
            string downButtonText = "down";
            string newButtonText = "*";
            string text = string.Empty;
            // width is assigned before each use, and height is shared by all stat rows.
            int width = 0;
            int height = 30;

            // The same Lv/name/race header as the list entry, shown above the stat rows.
            string name = string.Format( "Lv.{0:D} {1:S} {2:S}", mMonsterCtrl.Level, mMonsterCtrl.MonsterName, mMonsterCtrl.RaceName);
            GUILayout.Label( name);

            GUILayout.BeginHorizontal( "label");
            GUILayout.Label( "Level: " + mMonsterCtrl.Level, GUILayout.Width( 100));
            // Level has no step: each click calls LevelUp or LevelDown once.
            if( GUILayout.Button( upButtonText, GUILayout.Width( 50), GUILayout.Height( height))) {
                mMonsterCtrl.LevelUp();
            }
            if( GUILayout.Button( downButtonText, GUILayout.Width( 50), GUILayout.Height( height))) {
                mMonsterCtrl.LevelDown();
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal( "label");
            GUILayout.Label( "Exp: " + mMonsterCtrl.Exp, GUILayout.Width( 100));
            if( GUILayout.Button( upButtonText, GUILayout.Width( 50), GUILayout.Height( height))) {
                mMonsterCtrl.AddExp( mExpValue);
            }
            if( GUILayout.Button( downButtonText, GUILayout.Width( 50), GUILayout.Height( height))) {
                mMonsterCtrl.SubExp( mExpValue);
            }
            // The button label shows the current step, e.g. "*100", so the user can see what the
            // next up or down will apply.
            if( GUILayout.Button( newButtonText + mExpValue, GUILayout.Width( 50), GUILayout.Height( height))) {
                // Multiplying by ten and wrapping past 1000 gives the cycle 1, 10, 100, 1000, then
                // back to 1 because 10000 exceeds the limit.
                mExpValue *= 10;
                if( mExpValue > 1000 ) {
                    mExpValue = 1;
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.Label( "Industry Value");
            GUILayout.BeginHorizontal( "box");
            // Four equal columns fill the space left beside the 100-pixel label, e.g. (1100 - 100)
            // / 4 = 250 pixels each.
            width = ( Screen.width - 100 ) / 4;
            for( int i = 0 ; i < 4 ; i++ ) {
                // IndutryValue and MaxIndutry take the same 0-to-3 index that GetGrowTypeName
                // turns into a label.
                text = string.Format( "{0:S}: {1:D}/{2:D}", GetGrowTypeName( i),
                                      mMonsterCtrl.IndutryValue( i), mMonsterCtrl.MaxIndutry( i));
                GUILayout.Label( text, GUILayout.Width( width), GUILayout.Height( height));
            }
            GUILayout.EndHorizontal();

            GUILayout.Label( "Growth Value");
            GUILayout.BeginHorizontal( "box");
            width = ( Screen.width - 100 ) / 4;
            for( int i = 0 ; i < 4 ; i++ ) {
                // Growth values are shown alone, with no maximum, unlike the industry row above.
                text = string.Format( "{0:S}: {1:D}", GetGrowTypeName( i),
                                      mMonsterCtrl.GrowthIndutryValue( i));
                GUILayout.Label( text, GUILayout.Width( width), GUILayout.Height( height));
            }
            GUILayout.EndHorizontal();

            // The help and request-help rows follow the Exp pattern, each with its own step field.
            GUILayout.BeginHorizontal( "label");
            GUILayout.Label( "Help Count: " + mMonsterCtrl.HelpCount, GUILayout.Width( 100));

            if( GUILayout.Button( upButtonText, GUILayout.Width( 50), GUILayout.Height( height))) {
                mMonsterCtrl.AddHelpCount( mHelpCountValue);
            }
            if( GUILayout.Button( downButtonText, GUILayout.Width( 50), GUILayout.Height( height))) {
                mMonsterCtrl.SubHelpCount( mHelpCountValue);
            }
            if( GUILayout.Button( newButtonText + mHelpCountValue, GUILayout.Width( 50), GUILayout.Height( height))) {
                mHelpCountValue *= 10;
                if( mHelpCountValue > 1000 ) {
                    mHelpCountValue = 1;
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal( "label");
            GUILayout.Label( "Request Help Count: " + mMonsterCtrl.RequestHelpCount, GUILayout.Width( 100));

            if( GUILayout.Button( upButtonText, GUILayout.Width( 50), GUILayout.Height( height))) {
                mMonsterCtrl.AddRequestHelpCount( mRequestHelpCountValue);
            }
            if( GUILayout.Button( downButtonText, GUILayout.Width( 50), GUILayout.Height( height))) {
                mMonsterCtrl.SubRequestHelpCount( mRequestHelpCountValue);
            }
            if( GUILayout.Button( newButtonText + mRequestHelpCountValue, GUILayout.Width( 50), GUILayout.Height( height) ) ) {
                mRequestHelpCountValue *= 10;
                if( mRequestHelpCountValue > 1000 ) {
                    mRequestHelpCountValue = 1;
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal( "label");
            // TensionName and TensionPoint are shown together, but the up and down buttons change
            // only the point value, by mTensionValue.
            GUILayout.Label( string.Format( "Tension: {0:S} Point{1:D}", mMonsterCtrl.TensionName, mMonsterCtrl.TensionPoint), GUILayout.Width( 100));
            if( GUILayout.Button( upButtonText, GUILayout.Width( 50), GUILayout.Height( height))) {
                mMonsterCtrl.AddTensionPoint( mTensionValue);
            }
            if( GUILayout.Button( downButtonText, GUILayout.Width( 50), GUILayout.Height( height))) {
                mMonsterCtrl.SubTensionPoint( mTensionValue);
            }
            if( GUILayout.Button( newButtonText + mTensionValue, GUILayout.Width( 50), GUILayout.Height( height))) {
                mTensionValue *= 10;
                if( mTensionValue > 1000 ) {
                    mTensionValue = 1;
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal( "label");
            GUILayout.Label( string.Format( "Request:{0:S}", mMonsterCtrl.RequestIndustryName), GUILayout.Width( 100));
            width = ( Screen.width - 100 ) / 4;
            // These request codes run 1 to 4 for Food, Enter, Service and Retail, one above the
            // 0-based indices used by the other four-column rows.
            if( GUILayout.Button( "Food", GUILayout.Width( width), GUILayout.Height( height))) {
                mMonsterCtrl.RequestIndustry( 1, false);
            }
            if( GUILayout.Button( "Enter", GUILayout.Width( width), GUILayout.Height( height))) {
                mMonsterCtrl.RequestIndustry( 2, false);
            }
            if( GUILayout.Button( "Service", GUILayout.Width( width), GUILayout.Height( height))) {
                mMonsterCtrl.RequestIndustry( 3, false);
            }
            if( GUILayout.Button( "Retail", GUILayout.Width( width), GUILayout.Height( height))) {
                mMonsterCtrl.RequestIndustry( 4, false);
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal( "label");
            GUILayout.Label( "Evolution Param", GUILayout.Width( 100));
            width = ( Screen.width - 100 ) / 4;
            // Clicking a type selects it for the edit row below; the index is kept in a field, so
            // the choice lasts across frames.
            for( int i = 0 ; i < 4 ; i++ ) {
                text = string.Format( "{0:S}: {1:D}", GetGrowTypeName( i),
                                      mMonsterCtrl.EvolutionPoint[i]);
                if( GUILayout.Button( text, GUILayout.Width( width), GUILayout.Height( height))) {
                    // break stops drawing the remaining type buttons only for this click event;
                    // the next frame draws all four again.
                    mEvolutionPointIndex = i;
                    break;
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal( "label");
            text = GetGrowTypeName( mEvolutionPointIndex);
            // Shows and edits only the selected type, so up and down change
            // EvolutionPoint[mEvolutionPointIndex] by the current step.
            GUILayout.Label( string.Format( "{0:S}: {1:D}", text, mMonsterCtrl.EvolutionPoint[mEvolutionPointIndex]), GUILayout.Width( 100));
            if( GUILayout.Button( upButtonText, GUILayout.Width( 50), GUILayout.Height( height))) {
                mMonsterCtrl.AddEvolutionPoint( mEvolutionPointIndex, mEvolutionPointValue);
            }
            if( GUILayout.Button( downButtonText, GUILayout.Width( 50), GUILayout.Height( height))) {
                mMonsterCtrl.SubEvolutionPoint( mEvolutionPointIndex, mEvolutionPointValue);
            }
            if( GUILayout.Button( newButtonText + mEvolutionPointValue, GUILayout.Width( 50), GUILayout.Height( height))) {
                mEvolutionPointValue *= 10;
                if( mEvolutionPointValue > 1000 ) {
                    mEvolutionPointValue = 1;
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal( "label");
            GUILayout.Label( "Grow Exp", GUILayout.Width( 100));
            width = ( Screen.width - 100 ) / 4;
            for( int i = 0 ; i < 4 ; i++ ) {
                text = string.Format( "{0:S}: {1:D}", GetGrowTypeName( i),
                                      mMonsterCtrl.GrowthExp[i]);
                // Same selection pattern as the evolution row, stored in mGrowthExpIndex.
                if( GUILayout.Button( text, GUILayout.Width( width), GUILayout.Height( height))) {
                    mGrowthExpIndex = i;
                    break;
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal( "label");
            text = GetGrowTypeName( mGrowthExpIndex);
            GUILayout.Label( string.Format( "{0:S}: {1:D}", text, mMonsterCtrl.GrowthExp[mGrowthExpIndex]), GUILayout.Width( 100));
            if( GUILayout.Button( upButtonText, GUILayout.Width( 50), GUILayout.Height( height))) {
                mMonsterCtrl.AddGrowthExp( mGrowthExpIndex, mGrowthExpValue);
            }
            if( GUILayout.Button( downButtonText, GUILayout.Width( 50), GUILayout.Height( height))) {
                mMonsterCtrl.SubGrowthExp( mGrowthExpIndex, mGrowthExpValue);
            }
            if( GUILayout.Button( newButtonText + mGrowthExpValue, GUILayout.Width( 50), GUILayout.Height( height))) {
                mGrowthExpValue *= 10;
                if( mGrowthExpValue > 1000 ) {
                    mGrowthExpValue = 1;
                }
            }
            GUILayout.EndHorizontal();

            // Rest
            GUILayout.BeginHorizontal( "label");
            GUILayout.Label( "Tension Time: " + mMonsterCtrl.Status.lastTensionTime.ToString());
            if( GUILayout.Button( "Update Tension", GUILayout.Height( height))) {
                mMonsterCtrl.DebugUpdateTension();
            }
            // Time remaining until restTime; TimeSpan.ToString prints it with fractions of a
            // second, e.g. 00:05:30.1234567, and with a minus sign once restTime has passed.
            System.TimeSpan span = mMonsterCtrl.Status.restTime - System.DateTime.Now;
            // width still holds the quarter-column value last computed for the growth row.
            if( GUILayout.Button( span.ToString(), GUILayout.Width( width), GUILayout.Height( height))) {
                mMonsterCtrl.DebugRestTime();
            }
            GUILayout.EndHorizontal();

            GUILayout.Label( "Spawn Time: " + mMonsterCtrl.Status.lastSpawnTime.ToString());
            
            // Clearing the selection returns to the list on the next frame; step sizes and
            // selected indices are not reset.
            if( GUILayout.Button( "Back", GUILayout.Height( 50.0f) ) ) {
                mMonsterCtrl = null;
            }
        }
    }

    /// <summary>
    /// Maps 0 to Food, 1 to Enter, 2 to Service and 3 to Retail; any other value returns the empty
    /// string.
    /// </summary>
    string GetGrowTypeName( int type) {
        string retStr = string.Empty;
        switch( type ) {
        case 0:
            retStr = "Food"; break;
        case 1:
            retStr = "Enter"; break;
        case 2:
            retStr = "Service"; break;
        case 3:
            retStr = "Retail"; break;
        }
        return retStr;
    }
}

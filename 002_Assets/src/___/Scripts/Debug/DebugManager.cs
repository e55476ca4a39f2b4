/*
 * Draws an on-screen debug panel with Unity's immediate-mode GUI from a single persistent object.
 * Instance creates that object on first access, Awake keeps it alive across scene loads, and
 * OnDestroy clears the static reference so a later access builds a new one. OnGUI switches between
 * two states: closed shows one "Debug Open" button, and open locks the game UI input, disables
 * InfMobileInputManager and spawns a dark background. When open, a menu lists the registered
 * ZDDebugger entries by LabelName. Choosing one stores its label in mSelect, and that debugger's
 * DebugDraw then runs on each GUI pass until "Back Menu" is pressed.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// デバック用挙動を色々管理するマネージャー
/// </summary>
public class DebugManager : MonoBehaviour
{
    /// <summary>
    /// Backs Instance. Because DebugManager is a Unity object, the null test also treats a
    /// destroyed component as missing.
    /// </summary>
    static DebugManager self = null;
    /// <summary>
    /// Chooses which half of OnGUI is drawn: false shows only the open button, true shows the
    /// panel.
    /// </summary>
    bool isDebugMode = false;

    // プロパティ.
    static public DebugManager Instance
    {
        get
        {
            if (self == null) {
                GameObject obj = new GameObject("DebugManager");
                if (obj != null) {
                    self = obj.AddComponent<DebugManager>();
                }
            }

            return self;
        }
    }
    //-------------------------------------------------------------
    // 各挙動に独立して作らないのは、変数の宣言などが単純になると思ったから.
    //---------------------------------------------------------
    static ArrayList  mDebuggerList = new ArrayList();
    /// <summary>
    /// Found by the scene object name "UIManager". It is refreshed on each scene load and looked up
    /// again when the panel opens if it is still null.
    /// </summary>
    UIManager         mUIManager    = null;
    /// <summary>
    /// Background created when the panel opens and destroyed in both close paths.
    /// </summary>
    GameObject        mBackGround   = null;

    Vector2 mScrollPosition = new Vector2(0, 0);
    /// <summary>
    /// Empty means the menu list is shown; otherwise it holds the LabelName of the debugger being
    /// drawn.
    /// </summary>
    string  mSelect = string.Empty;

    // 最初の実行.
    void Awake()
    {
        // Keeps this object, and the menu it draws, across scene loads.
        DontDestroyOnLoad(this);
    }
    // 各シーンの最初.
    void OnLevelWasLoaded()
    {
        // The previous scene's UIManager is gone after a load, so the reference is looked up
        // again. A destroyed old reference compares equal to null under Unity's equality.
        GameObject mUImanagerObj = GameObject.Find("UIManager");
        if ( mUImanagerObj != null)
        {
		    mUIManager = mUImanagerObj.GetComponent<UIManager>();
        }
        if (mUIManager == null) {
            ZDLogger.DebugLog("Missing UIManager!!", ZDLogger.ELog.eNormal);
        }
    }

    //---------------------------------------------------------
    // OnGUI
    //---------------------------------------------------------
    void OnGUI()
    {
        if (isDebugMode == false) // Debug Close.
        {
            //リスポンスボタンの位置
            float height = Screen.height-50;
            // Sets the button's y position. It is normally 50 pixels above the bottom and a
            // quarter of the screen height in raid mode; on a 1080-pixel screen that gives 1030 or
            // 270. In battle mode it is 10000, which is below the visible area on any screen
            // shorter than that.
            ApplicationData mAppData = ApplicationDataManager.AppData;
            if(mAppData.IsBattleMode())
            {
                height = 10000f;
            }
            else if(mAppData.IsRaidMode())
            {
                height = Screen.height/4;
            }
            
            if(GUI.Button(new Rect(0, height, 200, 50), "Debug Open"))
            {
                isDebugMode = true;
                
                // Looked up again here because the scene object may not have existed when
                // OnLevelWasLoaded ran, or no scene has loaded since the manager was created.
                if (mUIManager == null) {
	                GameObject mUImanagerObj = GameObject.Find("UIManager");
	                if (mUImanagerObj != null)  {
		                mUIManager = mUImanagerObj.GetComponent<UIManager>();
	                }
                }
                // LockInput here is paired with UnlockInput in both close paths, "Debug Close" and
                // "Happy Candy!".
                if (mUIManager != null) {
                    mUIManager.LockInput();
                }
                
                if( InfMobileInputManager.Instance != null ){
                	InfMobileInputManager.Instance.Disable();
                }
                
                // 手前BackGround配置.
                mBackGround = Instantiate(Resources.Load("UIRes/BackGround")) as GameObject;
                if (mBackGround != null) {
                    mBackGround.transform.position = new Vector3(20, 0,-9);
                    UIButton mButton = mBackGround.GetComponent<UIButton>();
                    if (mButton != null) {
                        // Dark grey at 95% opacity.
                        mButton.Color = new Color(0.25F, 0.25F, 0.25F, 0.95F);
                    }
                }
            }
        }
        else {
            // Always drawn at the bottom left, even in battle or raid mode. Closing resets mSelect
            // so the next open starts at the menu, then reverses the input lock and removes the
            // background.
            if (GUI.Button(new Rect(0, Screen.height-50, 200, 50), "Debug Close"))
            {
                mSelect     = string.Empty;
                isDebugMode = false;
                if (mUIManager != null) {
                    mUIManager.UnlockInput();
                }
                if( InfMobileInputManager.Instance != null ){
                	InfMobileInputManager.Instance.Enable();
                }
                // 手前Background削除.
                DestroyImmediate(mBackGround);
            }
            if( string.IsNullOrEmpty(mSelect) ) // メニュー選択.
            {
                // 固定位置対応
                if (GUI.Button(new Rect(0, Screen.height-150, 200, 40), "JJJJJJJJewel")) {
                    // Grants 10000 jewels through the app data on each click.
                    ApplicationDataManager.AppData.AddJewel( 10000, 0, true, true);
                }
                if (GUI.Button(new Rect(0, Screen.height-100, 200, 40), "Happy Candy!")) {
					// Adds an evolution stone and then runs the same teardown as "Debug Close", so
					// the panel shuts right after.
					CrazyTowerDatabaseHelper.Instance.AddEvolutionStone();
					mSelect     = string.Empty;
				    isDebugMode = false;
				    if (mUIManager != null) {
				        mUIManager.UnlockInput();
				    }
					if( InfMobileInputManager.Instance != null ){
						InfMobileInputManager.Instance.Enable();
					}
					// 手前Background削除.
					DestroyImmediate(mBackGround);
				}
                
                // 任意位置表示
                mScrollPosition = GUILayout.BeginScrollView(mScrollPosition, GUILayout.Width(200));
                // Each non-null entry gets a 50-pixel button inside a 200-pixel-wide scroll area.
                // A click only records the label, and the chosen page is drawn from the next GUI
                // pass onward.
                foreach (ZDDebugger tmpDebugger in mDebuggerList)
                {
                    if (tmpDebugger != null) {
                        if( GUILayout.Button(tmpDebugger.LabelName, GUILayout.Height(50)) )
                        {
                            mSelect = tmpDebugger.LabelName;
                        }
                    }
                }
                // Must pair with the BeginScrollView call above.
                GUILayout.EndScrollView();
            }
            else 
            {
                // Returns to the menu list without closing the panel.
                if( GUILayout.Button("Back Menu", GUILayout.Width(200), GUILayout.Height(50)) )
                {
                    mSelect = string.Empty;
                }
                // Matching is by label text, so every registered debugger with the selected label
                // draws, not just the first.
                foreach (ZDDebugger tmpDebugger in mDebuggerList)
                {
                    if( tmpDebugger != null )
                    {
                        if( tmpDebugger.LabelName == mSelect )
                        {
                            tmpDebugger.DebugDraw();
                        }
                    }
                }
            }
        }
    }

    // ZDDebuggerの登録.
    public bool EntryDebugger(ZDDebugger debugger)
    {
        // Null is ignored, and the same debugger can be added more than once; the result is true
        // in every case.
        if (debugger != null) {
            mDebuggerList.Add(debugger);
        }
        return true;
    }
    // 破棄
    void OnDestroy()
    {
        // Lets the next Instance access create a fresh object; the static debugger list is kept.
        self = null;
    }
}

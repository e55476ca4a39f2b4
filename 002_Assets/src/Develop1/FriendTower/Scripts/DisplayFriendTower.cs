/*
 * Shows a friend's tower in place of the player's own. Awake hides the player's UIController and
 * caches the menu bar and close button. Start then switches the database helper to the friend
 * instance, clears the shared static tower lists, rebuilds floors, avatars and monsters from the
 * friend data, and fills the scrollable friend list. The close button's handler is swapped by
 * method name between BackToUserTower and SwitchFriendList as the list opens and closes. Picking
 * another friend downloads their save through DisplayFriendTowerCoroutine, whose reply leads
 * either to a download or to one of three popups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DisplayFriendTower : MonoBehaviour
{
    public UIPanel              friendListPanel;
    public UIPanelManager       panelManager;
    public UIScrollList         friendTowerList;
    

    /// <summary>
    /// True from Start until BackToUserTower, so it marks that the friend's tower is on screen.
    /// </summary>
    public static bool          IsFriendTower = false;

    /// <summary>
    /// Holds the coin, jewel and name of the shown friend as returned by SelectCoinAndJewel.
    /// </summary>
    public class FriendDisplayInfo
    {
        public double coinValue;
        public int jewelValue;
        public string friendName;
    }

    /// <summary>
    /// The player's own UI root. It is hidden in Awake and shown again when leaving or when a
    /// friend's save starts downloading.
    /// </summary>
    private GameObject          prevUI = null;
    private UICloseButton       mCloseButton;
    /// <summary>
    /// UID of the friend whose tower is shown. Picking that same friend in the list only closes the
    /// list.
    /// </summary>
    private string              curFriendId = string.Empty;
    private UIButton            backGround;
    /// <summary>
    /// Created lazily by CreateAndPlaceSimplePopup and destroyed by ClosePopup. Its No field
    /// records which error popup is open.
    /// </summary>
    private UIPopUpMenu         mSimplePopUp;
    private Transform           myTransform;
    private UIFriendMenuBar     mMenuBar;
    private Camera              uiScrollViewCamera;
    private Camera              uiCamera;

    /// <summary>
    /// Replies shorter than this many bytes are parsed as a status message, and longer ones are
    /// treated as save data.
    /// </summary>
    private readonly int MaxTextSize = 100;

    /// <summary>
    /// Set true only when leaving through BackToUserTower and reset at the next Start here, so it
    /// marks a return from a friend's tower.
    /// </summary>
    public static bool IsFromFriendTower = false;

	void Awake()
	{
		//ビューポートの設定--------------------
		if(Camera.main != null)
		{
			// The orthographic size follows the aspect. For example, a 640x1136 screen gives
			// 1136/640 = 1.775, and 1.775 divided by 1.5 is about 1.18.
			float ratio = (float)(Screen.height) / Screen.width;
			float ratioFix = ratio / 1.5f;
			Camera.main.orthographicSize = ratioFix;
		}
		//--------------------------------------
		
		myTransform  = transform;

        prevUI = GameObject.Find( "UIController" );
		
		// ローディング表示を消す
	    UILoadingIndicator.Instance.Stop();

        // Every later use of the menu bar and close button checks them for null, so a missing
        // component only disables those features.
        mMenuBar = myTransform.Find( "BottomMenu" ).GetComponent<UIFriendMenuBar>();
        if( mMenuBar == null )
        {
            ZDLogger.DebugLog( "Missing FirindMenuBar" , ZDLogger.ELog.eError );
        }

        mCloseButton = myTransform.Find( "CloseButton" ).GetComponent<UICloseButton>();
        if( mCloseButton == null )
        {
            ZDLogger.DebugLog( "Missing CloseButton" , ZDLogger.ELog.eError );
        }

        if( prevUI != null )
        {
            // Deactivating the player's UI keeps its controls from drawing or reacting over the
            // friend's tower.
            prevUI.SetActiveRecursively( false );
        }
	}

	void Start() {
        IsFromFriendTower = false;

        IsFriendTower = true;

        // The database switch has to come first so that the loads and selects below read the
        // friend's data, not the player's.
        CrazyTowerDatabaseHelper.Instance.SwitchToFriendDatabaseInstance();

        //ユーザーの塔情報を削除
        RemoveStaticObject();

        //フレンドの塔をデータベースから読み込み構築
        ApplicationDataManager.Instance.LoadFriendTowerData();
        DisplayFriendInfo();

        int armLevel = CrazyTowerDatabaseHelper.Instance.SelectFriendArmLevel();

        FloorManager.Instance.BuildFriendFloor( armLevel );
        
        AvatarManager.Instance.RestoreAvatar();
        
        FloorManager.Instance.UpdateRank();
		MonsterManager.Instance.Restore( true );
		ElevatorController.Instance.SetFriendDisp();

        curFriendId = CrazyTowerDatabaseHelper.Instance.SelectCurFriendID();

        //セーブファイルマネージャー内の読み込んだseedデータを削除
        SaveFileManager.Instance.RemoveFriendData();

        // prepareFriendList is also where uiCamera is found, so it must run before SetPoint below
        // uses that camera.
        prepareFriendList();

        if( mCloseButton != null )
        {
            // The handler is named by string. SwitchFriendList swaps it while the list is open,
            // and ClosePanel and ClosePopup set it back.
            mCloseButton.SetupButton( this , "BackToUserTower" );
            mCloseButton.SetPoint(uiCamera);
            mCloseButton.SetScale();
        }

        if( mMenuBar != null )
        {
            mMenuBar.SetupFriendListButton( this , "SwitchFriendList" );
            mMenuBar.SetScale();
        }
	}
    
    /// <summary>
    /// Leaves the friend tower. It restores the user database, clears the friend's objects from the
    /// static lists, shows a button-less message with the loading indicator, and reloads the game
    /// scene.
    /// </summary>
    void BackToUserTower()
    {
        CrazyTowerDatabaseHelper.Instance.SwitchToUserDatabaseInstance();
		RemoveStaticObject();
        if( prevUI != null )
        {
			prevUI.SetActiveRecursively( true );
        }

        IsFromFriendTower = true;

        IsFriendTower = false;

        CreateAndPlaceSimplePopup();
        mSimplePopUp.Setup( string.Empty , LanguageLibrary.GetText( "BackToTowerMsg" ) , string.Empty , this );
        mSimplePopUp.HideButton( true );

        MoveTowerDimension.Instance.CurrentDimension = MoveTowerDimension.Instance.MaxDimension;

        uiScrollViewCamera.enabled = false;
        
        UILoadingIndicator.Instance.Play();

				// Root-level AccountManager and FacebookManager objects are destroyed before the
				// scene loads, and a missing one is skipped.
				GameObject accountManager = GameObject.Find("/AccountManager");
				GameObject facebookManager = GameObject.Find("/FacebookManager");
				
				if(accountManager != null) Destroy(accountManager);
				if(facebookManager != null) Destroy(facebookManager);
				
        // メインシーンに戻る
        Application.LoadLevel((int)Constants.Scene.GAME);

    }

    //タワー関係の静的変数を削除
    private void RemoveStaticObject()
    {
        // Both towers share these static lists. They are emptied before the friend tower is built
        // and again before returning, so neither tower sees the other's floors, avatars or
        // monsters.
        FloorManager.FloorDataList.Clear();
        FloorManager.FloorList.Clear();
        AvatarManager.AvatarDataList.Clear();
        AvatarManager.AvatarList.Clear();
        MonsterManager.Clear();
    }

    private void DisplayFriendInfo()
    {
        FriendDisplayInfo friendInfo = CrazyTowerDatabaseHelper.Instance.SelectCoinAndJewel();
        
        if( friendInfo != null && mMenuBar != null )
        {
            // The double coin value is cast to int, which truncates toward zero, so 1234.9 becomes
            // 1234.
            mMenuBar.SetupFriendInfo( friendInfo.friendName , ( int )friendInfo.coinValue , friendInfo.jewelValue );
        }
    }

    /// <summary>
    /// Toggles the friend list. With no panel open, it shows a dark overlay (alpha 160 of 255)
    /// behind the list and points the close button at closing the list; otherwise it closes the
    /// panel.
    /// </summary>
    void SwitchFriendList()
    {
        if( panelManager.CurrentPanel == null )
        {
            uiScrollViewCamera.enabled = true;
            HideBackGround( false , new Color32( 0 , 0 , 0 , 160 ) , new Vector3( 0 , 0 , 18f ) );

            OpenFriendListPanel();

            if( mCloseButton != null )
            {
                mCloseButton.SetupButton( this , "SwitchFriendList" );
            }
        }
        else
        {
            ClosePanel();
        }
    }

    /// <summary>
    /// Undoes the opening steps of SwitchFriendList and turns back on the tower input that
    /// OpenFriendListPanel turned off.
    /// </summary>
    void ClosePanel()
    {
        HideBackGround( true , new Color32( 0 , 0 , 0 , 0 ) , new Vector3( 0 , 0 , 18f ) );

        if( mCloseButton != null )
        {
            mCloseButton.SetupButton( this , "BackToUserTower" );
        }

        panelManager.Dismiss();	
        uiScrollViewCamera.enabled = false;

        InfMobileInputManager.Instance.Enable();
    }

    void prepareFriendList()
    {
        // Cameras are matched by name, so if several share a name the last one in allCameras wins.
        foreach( Camera cam in Camera.allCameras )
        {
            if( cam != null )
            {
                if( cam.name == "UIScrollViewCamera" )
                {
                    uiScrollViewCamera = cam;
                }
                else if( cam.name == "UICamera" )
                {
                    uiCamera = cam;
                }
            }
        }

        if( friendTowerList == null )
        {
            ZDLogger.DebugLog( "Missing FriendTowerList" , ZDLogger.ELog.eError );
        }

        if( uiScrollViewCamera != null )
        {
            uiScrollViewCamera.orthographicSize = 0.62f;

            // The viewport starts 17% up the screen and is 62% high, so the list is drawn between
            // 17% and 79% of the screen height.
            uiScrollViewCamera.rect = new Rect(0 , 0.17f , 1 , 0.62f);
            friendTowerList.gameObject.active = true;
			uiScrollViewCamera.enabled = true;
            friendTowerList.renderCamera = uiScrollViewCamera;
        }

		// Clearing first keeps a repeat call from adding duplicate rows.
		friendTowerList.ClearList(true);

        for( int cnt = 0 ; cnt < UIFriendTowerMenuController.FriendTowerDataList.Count ; ++cnt )
        {
            // Each row gets cnt, its index into FriendTowerDataList, which is the same index
            // TapListener reads the UID from.
            GameObject listObject = Instantiate( Resources.Load( "FriendTower" ) ) as GameObject;
            
            FriendTowerController listController = listObject.GetComponent<FriendTowerController>();
            
            if( listController != null )
            {
                listController.InitSetting( cnt , UIFriendTowerMenuController.FriendTowerDataList[cnt] , this );
            }
            
            friendTowerList.AddItem( listObject );
        }
    }

    private void OpenFriendListPanel()
    {
		panelManager.BringIn(friendListPanel);	
        // Tower input stays off while the list is open. ClosePanel or an error popup turns it back
        // on.
        InfMobileInputManager.Instance.Disable();
    }

    /// <summary>
    /// Handles a choice from the list. An empty UID or the friend already shown only closes the
    /// list. Otherwise the close and list buttons are locked behind a loading popup, and the method
    /// waits for the download coroutine.
    /// </summary>
    private IEnumerator TapListener( int index )
    {
        string targetId = UIFriendTowerMenuController.FriendTowerDataList[index].FriendUid;
        
        if( string.IsNullOrEmpty( targetId ) || targetId.Equals( curFriendId ) )
        {
            ClosePanel();
            yield break;
        }

        CreateAndPlaceSimplePopup();
        mSimplePopUp.Setup( string.Empty , LanguageLibrary.GetText( "TowerFileLoadingMsg" ) , string.Empty , this );
        mSimplePopUp.HideButton( true );
        UILoadingIndicator.Instance.Play();

        if( mCloseButton != null )
        {
            mCloseButton.Disabled();
        }

        if( mMenuBar != null )
        {
            mMenuBar.SwitchFriendListButton( false );
        }

        // The check means the component is added at most once, however many friends are visited.
        if( gameObject.GetComponent<VisitFriendTower>() == null )
        {
            gameObject.AddComponent<VisitFriendTower>();
        }
        
        //フレームが戻らない場合、スクロールビューのカメラを切る
        uiScrollViewCamera.enabled = false;

        panelManager.Dismiss();

        yield return StartCoroutine( DisplayFriendTowerCoroutine( targetId ) );
    }


    private void CreateAndPlaceSimplePopup()
    {
        // Reuses the existing popup. Once ClosePopup has destroyed it, Unity's null comparison
        // turns true again and a new one is made.
        if( mSimplePopUp == null )
        {
            GameObject popUpObj = Instantiate( Resources.Load( "UIRes/PopUpMenu" ) ) as GameObject;
            
            if( popUpObj != null )
            {
                popUpObj.transform.position = new Vector3( 20 , 0 , -5 );
                mSimplePopUp = popUpObj.GetComponent<UIPopUpMenu>();
                mSimplePopUp.Hide( true );
            }
        }
    }

    private IEnumerator DisplayFriendTowerCoroutine( string targetFriendCtid )
    {
		if( string.IsNullOrEmpty( targetFriendCtid ) ) 
			yield break;
		
		string visit_friend_url_with_id = Constants.URLs.visit_friend_url + targetFriendCtid  + "&version=" + CrazyTowerDatabaseHelper.ApplicationVersion;

		WWW request = new WWW( visit_friend_url_with_id );

		yield return request;

        // A reply of MaxTextSize bytes or more is never parsed and keeps -1, so it goes straight
        // to DownloadFriendSaveFile. A short reply is parsed: 0 means a version error, 1 a
        // rejected client, -1 a download, and anything else a network error.
        int jsonStatus = -1;
		if( request.error == null ) {
            if( request.size < MaxTextSize )
            {
                jsonStatus = SaveFileManager.Instance.TryToParseJson( request.text );
            }

            if( jsonStatus == 0 )
            {
                //バージョンアップの必要があります
                DisplayVersionError();
            }
            else if( jsonStatus == 1 )
            {
                //不正なクライアントの使用は禁止です
                DisplayBadClientError();
            }
            else if( jsonStatus == -1 )
            {
                prevUI.SetActiveRecursively( true );
        
                SaveFileManager.Instance.DownloadFriendSaveFile(request);
            }
            else
            {
                //通信エラーが発生しました ネットワークの状態を確認してください
                DisplayErrorPopup();
            }
		}

		else {
            //通信エラーが発生しました ネットワークの状態を確認してください
            DisplayErrorPopup();
		}
    }


    private void DisplayErrorPopup()
    {
        CreateAndPlaceSimplePopup();
        mSimplePopUp.Setup( string.Empty , LanguageLibrary.GetText( "NetworkErrorMsg" ) , string.Empty , this );
        mSimplePopUp.SetupButtonText( LanguageLibrary.GetText( "OK" ) , LanguageLibrary.GetText( "OK" ) );
        // The No values 0, 1 and 2 follow the EPopUp order, and TapPopUpNextButton tests for 1.
        mSimplePopUp.No = 0;
        mSimplePopUp.Hide( false );

        if( UILoadingIndicator.Instance.IsPlaying() )
        {
            UILoadingIndicator.Instance.Stop();
        }
        InfMobileInputManager.Instance.Enable();
    }

    private void DisplayVersionError()
    {
        CreateAndPlaceSimplePopup();
        mSimplePopUp.Setup( string.Empty , LanguageLibrary.GetText( "AlertMsgUpdateApp1" ) , string.Empty , this , true );
        mSimplePopUp.SetupButtonText( LanguageLibrary.GetText( "YES" ) , LanguageLibrary.GetText( "NO" ) );
        mSimplePopUp.No = 1;

        if( UILoadingIndicator.Instance.IsPlaying() )
        {
            UILoadingIndicator.Instance.Stop();
        }
        InfMobileInputManager.Instance.Enable();
    }
    
    private void DisplayBadClientError()
    {
        CreateAndPlaceSimplePopup();
        mSimplePopUp.Setup( string.Empty , LanguageLibrary.GetText( "AlertMsgBadUser" ) , string.Empty , this );
        mSimplePopUp.SetupButtonText( LanguageLibrary.GetText( "OK" ) , LanguageLibrary.GetText( "OK" ) );
        mSimplePopUp.No = 2;

        if( UILoadingIndicator.Instance.IsPlaying() )
        {
            UILoadingIndicator.Instance.Stop();
        }
        InfMobileInputManager.Instance.Enable();
    }

    /// <summary>
    /// Opens the app update page and turns the scroll view camera back on if it was found.
    /// </summary>
    private void GoToUpdate()
    {
        CrazyTower.OpenURL_UpdateApp();

        if( uiScrollViewCamera != null )
        {
            uiScrollViewCamera.enabled = true;
        }
    }

    /// <summary>
    /// Keep this order, because the popups store these values as the plain ints 0, 1 and 2.
    /// </summary>
    private enum EPopUp
    {
        eErrorNetwork,
        eErrorUpdate,
        eError,
    }

    /// <summary>
    /// Reverses the locking done in TapListener. It destroys the popup, re-enables and shows the
    /// close button aimed at BackToUserTower, and turns the friend list button back on.
    /// </summary>
    void ClosePopup()
    {
        HideBackGround( true , new Color32( 0 , 0 , 0 , 0 ) , new Vector3( 0 , 0 , 18f ) );
        
        if( mSimplePopUp != null )
        {
            Destroy( mSimplePopUp.gameObject );
        }
        
        if( mCloseButton != null )
        {
            mCloseButton.Enabled();
            mCloseButton.Hide( false );
            mCloseButton.SetupButton( this , "BackToUserTower" );
        }
        if( mMenuBar != null )
        {
            mMenuBar.SwitchFriendListButton( true );
        }
    }
    
    /// <summary>
    /// Shows or hides one shared overlay under the UI camera, creating it on first use. Nothing is
    /// created until prepareFriendList has found uiCamera. The colour changes only when showing, so
    /// hiding keeps the last colour.
    /// </summary>
    void HideBackGround( bool isHidden , Color32 col , Vector3 pos )
    {
        if( backGround == null && uiCamera != null )
        {
            GameObject bg = Instantiate( Resources.Load( "UIRes/UIBackGround" ) ) as GameObject;
            if( bg != null )
            {
                bg.transform.parent        = uiCamera.transform;
                bg.transform.localPosition = new Vector3( 0 , 0 , 0 );
                backGround = bg.GetComponent<UIButton>();
                backGround.controlIsEnabled = false;
            }
        }
        if( backGround != null )
        {
            backGround.transform.localPosition = pos;
            if( !isHidden )
            {
                backGround.Color = col;
            }
            backGround.Hide( isHidden );

            // 動生まないないので当たり判定消去
            if( backGround.collider != null )
            {
                backGround.collider.enabled = false;
            }
        }
    }
    
    /// <summary>
    /// Acts only for the version-error popup (No 1), which then leads to the update page. For the
    /// other popups this button does nothing.
    /// </summary>
    void TapPopUpNextButton()
    {
        if( mSimplePopUp != null && mSimplePopUp.No == ( int )EPopUp.eErrorUpdate )
        {
            GoToUpdate();
        }
    }
    
    void TapPopUpBackButton()
    {
        if( mSimplePopUp != null )
        {
            ClosePopup();
        }
    }
    
    /// <summary>
    /// Behaves exactly like the back button.
    /// </summary>
    void TapPopUpCloseButton()
    {
        TapPopUpBackButton();
    }
}

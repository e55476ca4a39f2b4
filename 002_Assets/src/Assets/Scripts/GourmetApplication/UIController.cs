/*
 * Central, scene-persistent UI hub that owns menu-panel navigation, a single shared pop-up, and
 * the HUD pieces used in normal, battle, raid and feeding play. Panels are looked up by name,
 * either from the inspector list registered in Start or by loading a prefab from the Panel
 * resources folder, and are cached in mPanelList. CallMenu records each opened panel as a PanelArg
 * in history, CloseMenu walks back through that history, and ClearMenu wipes it and restores the
 * normal buttons. Awake must run before Start: Awake finds the cameras and buttons that Start then
 * positions. Battle HUD objects are created lazily by GenerateBattle, and each battle-stage method
 * then sets their visibility.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIController : MonoBehaviour, IPopUpListener
{
	/// <summary>
	/// One history entry: the panel name and id that CallMenu received, so CloseMenu can reopen the
	/// previous panel with the same id and GetPastParam can look it up.
	/// </summary>
	public class PanelArg
	{
		public string name;
		public int id;

		public PanelArg( string n, int i )
		{
			this.name = n;
			this.id = i;
		}
	}

	/// <summary>
	/// Awake sets this only while it is still null, so the first instance to wake keeps it.
	/// OnDestroy sets it back to null.
	/// </summary>
	public static UIController self = null;
	public static UIController Instance{ get{ return self; } }

	/// <summary>
	/// Static so it can be read without an instance. CallMenu sets it to true, and ClearMenu and
	/// OnDestroy set it to false.
	/// </summary>
	private static bool isOpenMenu = false;
	public static bool IsOpenMenu{ get{ return isOpenMenu; } }

	/// <summary>
	/// Keys come from GameObject names, both for uiCtrlList entries in Start and for prefabs loaded
	/// in CallMenu. Dictionary.Add throws on a repeated key, so names in uiCtrlList must be unique.
	/// </summary>
	private Dictionary<string, UISubController> mPanelList = new Dictionary<string, UISubController>();

	public UIPanelManager menuSystem;

	[SerializeField]
	public UISubController[] uiCtrlList;

	[SerializeField,HideInInspector]
	private UISpriteGroupButton menuButton;
	public GameObject MenuButtonObject{ get{ return menuButton.gameObject; } }

	public void HideMenuButton( bool isHidden )
	{
		if( menuButton != null )
		{
			menuButton.Hide( isHidden );
		}
	}

	[SerializeField,HideInInspector]
	public UIPopUpMenu popup;

	[SerializeField,HideInInspector]
	private UIEditWindow mEditWindow;

	private UIButton backGround = null;

	[SerializeField,HideInInspector]
	private UICloseButton closeBtn;
	public GameObject CloseButtonObject{ get{ return closeBtn.gameObject; } }

	/// <summary>
	/// Reports hidden when no close button exists.
	/// </summary>
	public bool IsHiddenCloseButton()
	{
		if( closeBtn != null )
		{
			return closeBtn.IsHidden();
		}
		return true;
	}

	public void HideCloseButton( bool isHidden )
	{
		if( closeBtn != null )
		{
			closeBtn.Hide( isHidden );
		}
	}

	public tk2dSprite window;

	[SerializeField,HideInInspector]
	private UITodoButton todoButton = null;

	public UIUpperButton upperButon = null;

	[SerializeField,HideInInspector]
	private UIAutoDeliveryButton yamatoButton = null;

	[SerializeField,HideInInspector]
	private UIMissionButton uiMissionButton = null;

	[SerializeField,HideInInspector]
	private UIBattleButton mHunttingButton = null;
	public void HideWindow( bool isHidden )
	{
		window.Hide( isHidden );
	}
	public void HideHuntingButton( bool isHidden )
	{
		if( mHunttingButton != null )
		{
			mHunttingButton.Hide( isHidden );
		}
	}

	[SerializeField,HideInInspector]
	private UIEnemyHp uiEnemyHp;

	[SerializeField,HideInInspector]
	private UIBattleItem uiBattleItem = null;
	public UIBattleItem BattleItem { get{ return uiBattleItem; } }

	[SerializeField,HideInInspector]
	private UISkillPanel uiSkillPanel = null;
	public UISkillPanel SkillPanel { get{ return uiSkillPanel; } }
	/// <summary>
	/// The speed button follows the skill panel's visibility, but only when a skill panel exists.
	/// </summary>
	public void HideSkillPanel( bool isHidden )
	{
		if( uiSkillPanel != null )
		{
			uiSkillPanel.Hide( isHidden );

			gmSpeedButton.Hide( isHidden );
		}
	}

	[SerializeField,HideInInspector]
	private UIGameSpeedButton gmSpeedButton = null;
	public void ResetSpeedButton()
	{
		if( gmSpeedButton != null )
		{
			gmSpeedButton.Reset();
		}
	}

	[SerializeField,HideInInspector]
	private UIPauseButton pauseButton = null;
	public UIPauseButton PauseButton { get{ return pauseButton; } }
	public void HidePauseButton( bool isHidden )
	{
		if( pauseButton != null )
		{
			pauseButton.Hide( isHidden );
		}
	}

	[SerializeField,HideInInspector]
	private UIBattleCaution uiBattleCaution;

	[SerializeField,HideInInspector]
	private UIBattleReady uiBattleReady;

	[SerializeField,HideInInspector]
	private UITicketCounter uiTicketCounter = null;

	[SerializeField, HideInInspector]
	private UIMushroomCounter uiMushroomCounter = null;
	public void HideMushroomCounter( bool isHidden )
	{
		if( uiMushroomCounter != null )
		{
			uiMushroomCounter.Hide( isHidden );
		}
	}
	public void ShowMushroomCounter( bool isShown, System.Action whenEnd = null )
	{
		if( uiMushroomCounter != null )
		{
			uiMushroomCounter.Show( isShown, whenEnd );
		}
	}
	public void AddMushroom( KinokoItemController mushroom, Vector3 targetPos )
	{
		if( uiMushroomCounter != null )
		{
			uiMushroomCounter.AddMushroom( mushroom, targetPos );
		}
	}
	public void ClearMushroom()
	{
		if( uiMushroomCounter != null )
		{
			uiMushroomCounter.ClearMushroomObjects();
		}
	}
	public void SlideMushroom()
	{
		if (uiMushroomCounter != null)
		{
			uiMushroomCounter.SlideMushroom();
		}
	}

	/// <summary>
	/// Holds what TutorialManager.HideMark(true) returned when a menu, battle or raid opened.
	/// ClearMenu and BattleEnd pass it back to restore the earlier mark state.
	/// </summary>
	private bool isPreHelpMark = false;
	private UIMenuBar uiMenuBar;

	[SerializeField,HideInInspector]
	private UISubController currentSubCtrl = null;

	/// <summary>
	/// Starts true and is set back to true on scene index 3. Only CheckUnLockBattle clears it,
	/// after finding a recorded win. While it is true, HunttingButton shows a lock pop-up.
	/// </summary>
	private bool isLockBattle = true;
	public bool IsLockBattle{ get{ return isLockBattle; } }

	public void HideMenuBar( bool isHidden )
	{
		if( uiMenuBar != null )
		{
			uiMenuBar.Hide( isHidden );
		}
	}

	private string avatarId = string.Empty;

	public string AvatarId{ get{ return avatarId; } set{ avatarId = value; } }

	/// <summary>
	/// CallMenu shifts currentPanel into pastPanel before storing the new name. ClearMenu empties
	/// both.
	/// </summary>
	private string currentPanel = string.Empty;
	private string pastPanel = string.Empty;

	public string CurrentPanel{ get{ return currentPanel; } }

	/// <summary>
	/// CallMenu sets this to the panel id and EndMenu sets it to its own id argument. ClearMenu
	/// leaves it unchanged.
	/// </summary>
	private int currentID = -1;
	public int CurrentID{ get{ return currentID; } }

	/// <summary>
	/// ArrayList of PanelArg, newest last. CallMenu removes an existing entry with the same name
	/// before adding, so each panel name appears at most once.
	/// </summary>
	ArrayList history = new ArrayList();

	[SerializeField,HideInInspector]
	public AudioClip seDecide;

	Camera uiCamera;
	public Camera UICamera{ get{ return uiCamera; } }

	private Camera uiScrollViewCamera;
	public Camera UIScrollViewCamera{ get{ return uiScrollViewCamera; } }

	public bool IsPastPanel( string panelName )
	{
		if( pastPanel == panelName ) return true;
		return false;
	}

	[SerializeField,HideInInspector]
	private Transform myTransform = null;
	public Transform MyTransform{ get { return myTransform; } }

	[SerializeField,HideInInspector]
	private UIBreedingModeMenu mBreedingModeMenu = null;

	public UITutorialBoard tutorialBoard = null;

	/// <summary>
	/// Set by InitBattle when the upper cloud button was visible, so BattleEnd knows to show it
	/// again and raise the roof back by the cloud height.
	/// </summary>
	public bool wasUpperCloudExists = false;

	void Awake()
	{
		// Keeping the UI root across scene loads is why OnLevelWasLoaded has to look up the
		// scene's cameras again.
		DontDestroyOnLoad( gameObject );
		if( self == null ) self = this;

		GameObject obj = null;

		myTransform = transform;

		if( uiMenuBar == null )
		{
			// Requires a child named MenuBar; Find returns null otherwise and GetComponent would
			// throw.
			uiMenuBar = myTransform.Find( "MenuBar" ).GetComponent<UIMenuBar>();
		}

		// Cameras are found first because Start positions every button against uiCamera.
		SetupCamera();

		SetupButton();

		// Prefabs load only when the inspector did not assign the object. The pop-up starts
		// hidden, so CallPopUp's first use takes the Setup path rather than queueing with Add.
		if( popup == null )
		{
			obj = Instantiate( Resources.Load( "UIRes/PopUpMenu" ) ) as GameObject;
			if( obj != null )
			{
				obj.transform.parent = myTransform;
				obj.name = "PopUpMenu";
				popup = obj.GetComponent<UIPopUpMenu>();
				popup.Hide( true );
			}
		}

		if( todoButton == null )
		{
			obj = Instantiate( Resources.Load( "UIRes/ToDoButton" ) ) as GameObject;
			if( obj != null )
			{
				obj.transform.parent = myTransform;
				todoButton = obj.GetComponent<UITodoButton>();
			}
		}

		if( yamatoButton == null )
		{
			obj = Instantiate( Resources.Load( "UIRes/YamatoButton" ) ) as GameObject;
			if( obj != null )
			{
				obj.transform.parent = myTransform;
				yamatoButton = obj.GetComponent<UIAutoDeliveryButton>();
			}
		}
	}

	void Start()
	{
		foreach( UISubController list in uiCtrlList )
		{
			if( list != null )
			{
				// Null entries in uiCtrlList are skipped instead of registered.
				mPanelList.Add( list.name, list );
			}
		}

		if( closeBtn != null )
		{
			closeBtn.SetPoint( uiCamera );
			closeBtn.SetScale();
			closeBtn.Hide( true );
		}

		if( mHunttingButton != null )
		{
			mHunttingButton.SetPoint( uiCamera );
			mHunttingButton.SetScale();
			// The tap handler is given as a method-name string, so renaming the private
			// HunttingButton method must be matched here.
			mHunttingButton.SetupButton( this, "HunttingButton" );
			mHunttingButton.Hide( true );
		}

		if( todoButton != null )
		{
			todoButton.SetPoint( uiCamera );
		}

		if( yamatoButton != null )
		{
			yamatoButton.SetPoint( uiCamera );
		}

		if( uiMenuBar != null )
		{
			uiMenuBar.SetPoint( uiCamera );
			uiMenuBar.SetScale();
		}

		SettingTutorialBoard( string.Empty );
	}

	/// <summary>
	/// For scene index 2 the scene's cameras are found again. For index 3 the menu is cleared and
	/// the battle lock is reset.
	/// </summary>
	void OnLevelWasLoaded( int level )
	{
		if( level == 2 )
		{
			SetupCamera();

			if( DisplayFriendTower.IsFromFriendTower )
			{
				// SetupCamera has just disabled the scroll-view camera, so it is re-enabled here
				// for the friend menu.
				uiScrollViewCamera.enabled = true;
				InfMobileInputManager.Instance.Disable();
				if( popup != null )
				{
					popup.Hide( true );
				}
				// EndMenu runs first so ClearMenu empties the history, leaving FriendMenuPanel as
				// its only entry after the CallMenu below.
				EndMenu( 0, true );
				CallMenu( "FriendMenuPanel", 0, true, false, true );
			}
		}
		else if ( level == 3 )
		{
			ClearMenu(true);
			ResetParameter();
		}
	}

	void OnDestroy()
	{
		isOpenMenu = false;
		self = null;
	}

	void SetupCamera()
	{
		// Camera.allCameras lists only enabled cameras. Because the scroll-view camera is disabled
		// when found, a later call will not find it again while it stays disabled, and the
		// previous reference is kept.
		foreach( Camera cam in Camera.allCameras )
		{
			if( cam != null )
			{
				if( cam.name == "UICamera" )
				{
					uiCamera = cam;
				}
				else if( cam.name == "UIScrollViewCamera" )
				{
					uiScrollViewCamera = cam;
					uiScrollViewCamera.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Re-locks battles, hides the hunting button and destroys the mission button. Destroy is
	/// deferred to the end of the frame, whereas DeleteMissionBattle uses DestroyImmediate.
	/// </summary>
	void ResetParameter()
	{
		isLockBattle = true;
		if( mHunttingButton != null ) 
		{
			mHunttingButton.Hide(true);
		}
		if( uiMissionButton != null )
		{
			Destroy(uiMissionButton.gameObject);
			uiMissionButton = null;
		}
	}

	void SetupButton()
	{
		Transform tr = null;

		if( menuButton == null )
		{
			tr = myTransform.Find( "MenuBar/MenuButton" );
			if( tr != null )
			{
				menuButton = tr.GetComponent<UISpriteGroupButton>();
			}
		}
		if( menuButton != null )
		{
			// The menu button calls MenuButton by its name string, so a rename must be matched
			// here.
			menuButton.button.scriptWithMethodToInvoke = this;
			menuButton.button.methodToInvoke = "MenuButton";
			menuButton.Hide( false );
		}

		if( closeBtn == null )
		{
			// Requires children named CloseButton and HunttingButton, since GetComponent is called
			// on the Find result without a check.
			closeBtn = myTransform.Find("CloseButton").GetComponent<UICloseButton>();
		}

		if( mHunttingButton == null )
		{
			mHunttingButton = myTransform.Find("HunttingButton").GetComponent<UIBattleButton>();
		}
	}

	/// <summary>
	/// Until the business tutorial is finished, a lock pop-up appears instead of the main menu.
	/// </summary>
	private void MenuButton()
	{
		if( !TutorialManager.IsFinishBusinessTutorial() )
		{
			CallPopUp( "LockMenuButton", this, false, 0 );
		}
		else
		{
			CallMenu( "MainMenuPanel", 0 );
		}
	}

	public void SetupCloseButton( MonoBehaviour script, string method )
	{
		if( closeBtn != null )
		{
			closeBtn.SetupButton( script, method );
		}
	}

	public void PressedCloseButton()
	{
		if( closeBtn != null )
		{
			closeBtn.Pressed();
		}
	}

	/// <summary>
	/// Three outcomes: locked battles show a lock pop-up; otherwise the mission list opens if the
	/// tower can change dimension, else a wait pop-up appears.
	/// </summary>
	private void HunttingButton()
	{
		if( isLockBattle )
		{
			CallPopUp( "LockBattleLabel", this, false, 0 );
		}
		else
		{
			if( MoveTowerDimension.Instance.IsDimMovable )
			{
				// to MissionList
				CallMenu( "MissionListPanel", 1 );
			}
			else
			{
				PopUpData popupData = PopUpLibrary.GetData( "WaitTowerLoad" );
				if( popupData != null )
				{
					string title = LanguageLibrary.GetText(popupData.Title);
					// The text key gets "2" appended to select another text entry than the plain
					// key. CallPopUp returns the popup field itself, so the assignment below
					// leaves it unchanged.
					string text = LanguageLibrary.GetText(popupData.Text+"2");
					popup = Instance.CallPopUp(title, text, popupData.Icon, this, false, 0);
				}
			}
		}
	}

	/// <summary>
	/// Creates each missing battle HUD object once and keeps it for later battles. isRaid picks the
	/// skill panel and mushroom counter; otherwise the battle item bar is used. The local z offsets
	/// set depth under the UI root: 2 for ready, 3 for caution and HP, 4 for items or the skill
	/// panel.
	/// </summary>
	public void GenerateBattle( bool isRaid = false )
	{
		if( uiBattleCaution == null )
		{
			GameObject obj = Instantiate( Resources.Load( "UIRes/Battle/BattleCaution" ) ) as GameObject;
			if( obj != null )
			{
				obj.transform.parent = myTransform;
				obj.transform.localPosition = new Vector3( 0f, 0f, 3f);
				uiBattleCaution = obj.GetComponent<UIBattleCaution>();
			}
		}

		if( uiBattleReady == null )
		{
			GameObject obj = Instantiate( Resources.Load( "UIRes/Battle/BattleReady" ) ) as GameObject;
			if( obj != null )
			{
				obj.transform.parent = myTransform;
				obj.transform.localPosition = new Vector3( 0f, 0f, 2);
				uiBattleReady = obj.GetComponent<UIBattleReady>();
			}
		}

		if( isRaid )
		{
			if( uiSkillPanel == null )
			{
				GameObject obj = Instantiate( Resources.Load( "UIRes/Raid/SkillPanel" ) ) as GameObject;
				if( obj != null )
				{
					obj.transform.parent = myTransform;
					obj.transform.localPosition = new Vector3( 0f, 0f, 4f );
					uiSkillPanel = obj.GetComponent<UISkillPanel>();
				}
			}

			if( uiMushroomCounter == null )
			{
				GameObject obj = Instantiate( Resources.Load ( "UIRes/Raid/MushroomCounter" ) ) as GameObject;
				if( obj != null )
				{
					obj.transform.parent = myTransform;
					uiMushroomCounter = obj.GetComponent<UIMushroomCounter>();
				}
			}
		}
		else
		{
			if( uiBattleItem == null )
			{
				GameObject obj = Instantiate( Resources.Load( "UIRes/Battle/BattleItem" ) ) as GameObject;
				if( obj != null )
				{
					obj.transform.parent = myTransform;
					obj.transform.localPosition = new Vector3( 0f, 0f, 4f);
					uiBattleItem = obj.GetComponent<UIBattleItem>();
				}
			}
		}

		if( uiEnemyHp == null )
		{
			GameObject obj = Instantiate( Resources.Load( "UIRes/Battle/EnemyHp" ) ) as GameObject;
			if( obj != null )
			{
				obj.transform.parent = myTransform;
				obj.transform.localPosition = new Vector3( 0f, 0f, 3f);
				uiEnemyHp = obj.GetComponent<UIEnemyHp>();
			}
		}

		if( pauseButton == null )
		{
			GameObject obj = Instantiate( Resources.Load( "UIRes/Battle/PauseButton" ) ) as GameObject;
			if( obj != null )
			{
				obj.transform.parent = myTransform;
				pauseButton = obj.GetComponent<UIPauseButton>();
			}
		}

		if( gmSpeedButton == null )
		{
			GameObject obj = Instantiate( Resources.Load( "UIRes/Battle/GameSpeedButton" ) ) as GameObject;
			if( obj != null )
			{
				obj.transform.parent = myTransform;
				gmSpeedButton = obj.GetComponent<UIGameSpeedButton>();
			}
		}

		if( uiTicketCounter == null )
		{
			GameObject obj = Instantiate( Resources.Load("UIRes/Battle/TicketCounter")) as GameObject;
			if( obj != null )
			{
				obj.transform.parent = myTransform;
				uiTicketCounter = obj.GetComponent<UITicketCounter>();
			}
		}
	}

	/// <summary>
	/// Creates the full-screen overlay once, under the UI camera, and only if a UI camera was
	/// found. Each call moves it to pos, which sets its depth. The colour is applied only when
	/// showing, and the collider is switched off after every Hide call.
	/// </summary>
	void HideBackGround( bool isHidden, Color32 col, Vector3 pos )
	{
		if( backGround == null )
		{
			if( uiCamera != null )
			{
				GameObject obj = Instantiate( Resources.Load("UIRes/UIBackGround")) as GameObject;
				if( obj != null )
				{
					obj.transform.parent = uiCamera.transform;
					obj.transform.localPosition = new Vector3(0f, 0f, 0f);
					backGround = obj.GetComponent<UIButton>();
					backGround.controlIsEnabled = false;
				}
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
			if( backGround.collider != null )
			{
				backGround.collider.enabled = false;
			}
		}
	}

	/// <summary>
	/// Resets navigation state and hides the overlay. isClearButton brings back the menu, upper,
	/// hunting and mission buttons. Touch input and the tutorial mark are restored only outside
	/// battle mode.
	/// </summary>
	void ClearMenu( bool isClearButton = true )
	{
		ZDLogger.DebugLog( "ClearMenu: " + currentPanel );
		history.Clear();
		currentPanel = pastPanel = string.Empty;
		currentSubCtrl = null;

		HideBackGround( true, new Color32(0,0,0,0), new Vector3(0f, 0f, 18f) );

		if( isClearButton )
		{
			menuButton.Hide( false );
			closeBtn.Hide( true );
			if( upperButon != null )
			{
				upperButon.Hide( false );
			}
			if( mHunttingButton != null ) 
			{
				mHunttingButton.Hide(false);
			}
	
			if( uiMissionButton != null )
			{
				uiMissionButton.Enable();
			}
		}

		if (ApplicationDataManager.AppData.IsBattleMode() == false)
		{
			if( InfMobileInputManager.Instance != null )
			{
				InfMobileInputManager.Instance.Enable();
			}
			TutorialManager.Instance.HideMark( isPreHelpMark );
		}

		isOpenMenu = false;
	}

	/// <summary>
	/// Invoke with a zero delay does not run at once, so End and DeleteLabels run after ClearMenu
	/// below has already cleared currentSubCtrl.
	/// </summary>
	public void EndMenu( int id = -1, bool isClearButton = true )
	{
		menuSystem.Dismiss();

		currentID = id;
		if( currentSubCtrl != null )
		{
			currentSubCtrl.Invoke( "End", 0f );
			currentSubCtrl.Invoke( "DeleteLabels", 0f );
		}

		ClearMenu( isClearButton );
	}

	/// <summary>
	/// Returns false when it steps back and true when the last panel closed. Example: history
	/// [Main(0), Shop(3)] drops Shop and reopens Main with id 0. isAdd is false, so history stays
	/// [Main].
	/// </summary>
	public bool CloseMenu()
	{
		if( currentSubCtrl != null )
		{
			currentSubCtrl.Invoke( "Close", 0f );
			currentSubCtrl.Invoke( "DeleteLabels", 0f );
		}
		menuSystem.Dismiss();

		if ( history.Count > 1 ) 
		{
			history.RemoveAt( history.Count - 1 );

			PanelArg arg = (PanelArg)history[ history.Count - 1 ];
			string panelName = (string)arg.name;
			CallMenu( panelName, arg.id, false, false, false );
			return false;
		}
		else
		{
			ClearMenu( true );
			return true;
		}
	}

	/// <summary>
	/// Returns early with nothing changed while the tutorial locks input. Example of history
	/// handling: [A, B, C] followed by CallMenu("B", 5) becomes [A, C, B(5)].
	/// </summary>
	public void CallMenu( string panel_name, int id = 0, bool isAdd = true, bool isCloseBtn = false, bool isSePlay = true, System.Action whenEnd = null )
	{
		if( TutorialManager.Instance != null && TutorialManager.Instance.IsInputLock ) return;

		isOpenMenu = true;

		pastPanel = currentPanel;
		currentPanel = panel_name;
		currentID = id;

		menuButton.Hide( true );
		closeBtn.SetupButton();		// マルチコール禁止
		closeBtn.Hide( isCloseBtn );
		if( upperButon != null )
		{
			upperButon.Hide( true );
		}
		
		mHunttingButton.Hide(true);

		if( isAdd )
		{
			PanelArg arg = null;
			
			// 同一画面の場合は履歴削除
			for (int i = history.Count - 1; i >= 0; i--)
			{
				arg = (PanelArg)history[ i ];
				if( arg.name == panel_name )
				{
					history.RemoveAt( i );
					break;
				}
			}
			
			arg = new PanelArg( panel_name, id );
			history.Add( arg );
		}

		if( currentSubCtrl != null )
		{
			currentSubCtrl.Disable();
		}
		
		// HideMark's return value is kept so ClearMenu can restore the mark when the menu closes.
		isPreHelpMark = TutorialManager.Instance.HideMark(true);
		currentSubCtrl = null;

		if( mPanelList.ContainsKey( panel_name ) )
		{
			currentSubCtrl = mPanelList[ panel_name ];
		}
		else
		{
			// The loaded object is renamed to panel_name so it matches its mPanelList key. It is
			// cached only if it carries a UISubController.
			GameObject obj = Instantiate( Resources.Load( "UIRes/Panel/" + panel_name ) ) as GameObject;
			if( obj != null )
			{
				obj.name = panel_name;
				obj.transform.parent = menuSystem.transform;
				currentSubCtrl = obj.GetComponent<UISubController>();
				if( currentSubCtrl != null )
				{
					mPanelList.Add( panel_name, currentSubCtrl );
					menuSystem.AddChild( obj );
				}
			}
		}
		if( currentSubCtrl != null )
		{
			currentSubCtrl.whenEnd = whenEnd;
			// The three calls are queued by name and run in this order on a later frame.
			currentSubCtrl.Invoke( "SetupLabels", 0f ); // パネルの変更後にラベルを更新
			currentSubCtrl.Invoke( "Init", 0f );
			currentSubCtrl.Invoke( "CheckTutorial", 0f );
		}
		else
		{
			// By this point isOpenMenu, the panel names, the history and the button visibility
			// have already been changed.
			Debug.LogError( "Missing Panel: " + panel_name );
			return;
		}

		// One shared window frame is moved under whichever panel is current.
		AttachBaseWindow( currentSubCtrl.transform );

		if( isSePlay )
		{
			BriterenSoundManager.playSe( seDecide, 1.0f, 1.0f, false, 1 );
		}

		if( InfMobileInputManager.Instance != null )
		{
			InfMobileInputManager.Instance.Disable();
		}

		HideBackGround( false, new Color32(0,0,0,160), new Vector3(0f, 0f, 18f) );

		if( uiMissionButton != null )
		{
			uiMissionButton.Disable();
		}

		menuSystem.BringIn( panel_name );
	}

	void AttachBaseWindow( Transform trans )
	{
		window.transform.parent = trans;
		window.transform.localPosition = new Vector3( 0f, 0f, -1f );
		window.transform.localScale = Vector3.one;
		window.Hide( false );
	}

	/// <summary>
	/// Unlike IsHiddenCloseButton, this reports not hidden when no pop-up exists.
	/// </summary>
	public bool IsHiddenPopUp()
	{
		if( popup != null )
		{
			return popup.IsHidden;
		}
		return false;
	}

	/// <summary>
	/// Low-spec models use a separate pop-up entry without a next button. isAdd is false, so the
	/// pop-up replaces any shown content instead of queueing.
	/// </summary>
	public static UIPopUpMenu InsufficientJewel( int no, MonoBehaviour src )
	{
		if( Instance != null )
		{
			bool isNextButton = true;
			string name = "InsufficientJewel";

			if( CrazyTower.IsLowSpecModel() )
			{
				name = "InsufficientJewel256";
				isNextButton = false;
			}
			PopUpData popupData = PopUpLibrary.GetData( name );
			if( popupData != null )
			{
				string title = LanguageLibrary.GetText(popupData.Title);
				string text = LanguageLibrary.GetText(popupData.Text);
				return Instance.CallPopUp(title, text, popupData.Icon, src, isNextButton, no, false );
			}
		}
		return null;
	}

	public static UIPopUpMenu InsufficientCoin( int no, MonoBehaviour src )
	{
		if( Instance != null )
		{
			PopUpData popupData = PopUpLibrary.GetData( "InsufficientCoin" );
			if( popupData != null )
			{
				string title = LanguageLibrary.GetText(popupData.Title);
				string text = LanguageLibrary.GetText(popupData.Text);
				return Instance.CallPopUp(title, text, popupData.Icon, src, true, no, false);
			}
		}
		return null;
	}
	
	public static UIPopUpMenu InvalidPurchase()
	{
		if( Instance != null )
		{
			PopUpData popupData = PopUpLibrary.GetData( "InvalidPurchase" );
			if( popupData != null )
			{
				string title = LanguageLibrary.GetText(popupData.Title);
				string text = LanguageLibrary.GetText(popupData.Text);
				return Instance.CallPopUp(title, text, popupData.Icon, Instance, false, 0, false, false);
			}
		}
		return null;
	}
	public static UIPopUpMenu InvalidPurchaseNotNotice()
	{
		if( Instance != null )
		{
			PopUpData popupData = PopUpLibrary.GetData( "JewelOpenError" );
			if( popupData != null )
			{
				string title = LanguageLibrary.GetText(popupData.Title);
				string text = LanguageLibrary.GetText(popupData.Text);
				return Instance.CallPopUp(title, text, popupData.Icon, Instance, false, 0, false, false);
			}
		}
		return null;
	}
	/// <summary>
	/// Uses the same pop-up data as InvalidPurchase.
	/// </summary>
	public static UIPopUpMenu UnableToMoveFloor()
	{
		if( Instance != null )
		{
			PopUpData popupData = PopUpLibrary.GetData( "InvalidPurchase" );
			if( popupData != null )
			{
				string title = LanguageLibrary.GetText(popupData.Title);
				string text = LanguageLibrary.GetText(popupData.Text);
				return Instance.CallPopUp(title, text, popupData.Icon, Instance, false, 0, false, false);
			}
		}
		return null;
	}

	/// <summary>
	/// If a pop-up is already showing and isAdd is true, the message is queued through Add, which
	/// does not receive isWaitingOnly. Otherwise the content is replaced and shown at once.
	/// </summary>
	public UIPopUpMenu CallPopUp( string title, string message, string iconPath, MonoBehaviour src, bool isBackButton = false, int no = 0, bool isAdd = true, bool isWaitingOnly = false )
	{
		if( !popup.IsHidden && isAdd )
		{
			popup.Add( title, message, iconPath, src, isBackButton, no );
		}
		else
		{
			popup.No = no;
			popup.Setup( title, message, iconPath, src, isBackButton, no, isWaitingOnly );
			popup.Hide( false );
		}
		return popup;
	}

	/// <summary>
	/// Logs and returns null when the key has no PopUpData.
	/// </summary>
	public UIPopUpMenu CallPopUp( string key, MonoBehaviour src, bool isBackButton = false, int no = 0, bool isAdd = true )
	{
		PopUpData popupData = PopUpLibrary.GetData( key );
		if( popupData != null )
		{
			ZDLogger.DebugLog ("PopUpData " + key);
			string title = LanguageLibrary.GetText(popupData.Title);
			string text = LanguageLibrary.GetText(popupData.Text);
			return CallPopUp(title, text, popupData.Icon, src, isBackButton, no, isAdd);
		}
		ZDLogger.DebugLog( "Missing PopUpData " + key );

		return null;
	}

	/// <summary>
	/// When a pop-up is visible, its current content is pushed back to the front of the queue and
	/// the new content is shown immediately. Setup receives 0 while No receives the caller's value.
	/// </summary>
	public UIPopUpMenu EnforcementCallPopUp( string title, string message, string iconPath, MonoBehaviour src, bool isBackButton, int no )
	{
		if( !popup.IsHidden )
		{
			popup.PushFront(popup.nowData.title, popup.nowData.mes, popup.nowData.iconPath, popup.nowData.script, popup.nowData.isNextButton, popup.nowData.no);
			popup.No = no;
			popup.Setup( title, message, iconPath, src, isBackButton, 0, false );
		}
		else
		{
			popup.No = no;
			popup.Setup( title, message, iconPath, src, isBackButton, 0, false );
			popup.Hide( false );
		}
		return popup;
	}
	/// <summary>
	/// Setup runs only when the window is created. Later calls return the existing window without
	/// applying the new key, text or length.
	/// </summary>
	public UIEditWindow CallEditWindow( string key, string initText, int maxLength )
	{
		if( mEditWindow == null )
		{
			GameObject obj = Instantiate( Resources.Load("UIRes/Window/EditWindow")) as GameObject;
			if( obj != null )
			{
				obj.transform.parent = myTransform;
				obj.transform.localPosition = new Vector3(0f, 0f, 0f);
				mEditWindow = obj.GetComponent<UIEditWindow>();
				mEditWindow.Setup( key, initText, maxLength );
			}
		}

		return mEditWindow;
	}

	public void TapPopUpNextButton()
	{
		popup.Hide( true );
	}

	public void TapPopUpBackButton()
	{
		popup.Hide( true );
	}

	public void TapPopUpCloseButton()
	{
		popup.Hide( true );
	}

	/// <summary>
	/// Searches from the newest entry and returns -1 if the panel is not in history.
	/// </summary>
	public int GetPastParam( string panelName )
	{
		for( int i = history.Count - 1; i >= 0; i-- )
		{
			PanelArg arg = (PanelArg)history[ i ];
			if( arg.name == panelName )
			{
				return arg.id;
			}
		}
		return -1;
	}

	public void SetMarquee( string mes )
	{
		if( uiMenuBar != null )
		{
			uiMenuBar.SetMarquee( mes );
		}
	}

	/// <summary>
	/// Returns the old size so it can be restored with SetOrthographicSizeForUICamera, or 0 when
	/// there is no UI camera. Example: 640x960 gives a ratio of 0.667 and a size of about 1.0;
	/// 1080x1920 gives 0.5625 and about 1.186.
	/// </summary>
	public float UpdateOrthographicSizeForUICamera()
	{
		float fRet = 0.0f;
		if( uiCamera != null )
		{
			fRet = uiCamera.orthographicSize;		// 保存用
			float screenRatio = (float)Screen.width/ (float)Screen.height;
			float uiRatio = 0.667f/screenRatio;
			uiCamera.orthographicSize = uiRatio;
		}
		return fRet;
	}
	public void SetOrthographicSizeForUICamera( float size )
	{
		if( uiCamera != null )
		{
			uiCamera.orthographicSize = size;
		}
	}

	/// <summary>
	/// Static entry point. It requires Instance and runs the coroutine on it.
	/// </summary>
	public static void StartEmergencyMission( int missionId )
	{
		Instance.StartCoroutine( Instance.EnemyCaution( missionId ) );
	}

	IEnumerator EnemyCaution( int missionId )
	{
		if( uiBattleCaution != null )
		{
			// The red overlay lasts only until CallMenu below sets it back to black with alpha
			// 160.
			HideBackGround( false, new Color32(255, 0, 0, 160), new Vector3(0f, 0f, 18f) );
			uiBattleCaution.Play();
			while( uiBattleCaution.IsPlay )
			{
				yield return null;
			}
		}

		CallMenu( "BattleInfoPanel", missionId );

		yield return null;
	}

	public void SetEnemyHpGauge( int now, int max )
	{
		if( uiEnemyHp != null )
		{
			uiEnemyHp.SetGauge( now, max );
		}
	}

	/// <summary>
	/// Hides the normal HUD for a battle. Enemy HP is initialised with false here and with true in
	/// InitRaid.
	/// </summary>
	public void InitBattle()
	{
		if( uiMenuBar != null )
		{
			uiMenuBar.Hide( true );
		}
		if( uiEnemyHp != null )
		{
			uiEnemyHp.Init( uiCamera, false );
		}

		HideEnemyGauge( false );
		
		if( todoButton != null )
		{
			todoButton.Hide( true );
		}
		if( yamatoButton != null )
		{
			yamatoButton.Hide( true );
		}
		
		menuButton.Hide( true );
		
		if( mHunttingButton != null ) 
		{
			mHunttingButton.Hide(true);
		}

		if (FloorManager.Instance.CloudDimButtonUP.IsHide() == false)
		{
			wasUpperCloudExists = true;
			FloorManager.Instance.CloudDimButtonUP.Hide( true );
			// Lowers the roof by the cloud height while the cloud is hidden. Example: roof y 10
			// with cloud height 2 becomes 8, and BattleEnd adds 2 back.
			FloorManager.Instance.roofObject.transform.localPosition = new Vector3(FloorManager.Instance.roofObject.transform.localPosition.x,FloorManager.Instance.roofObject.transform.localPosition.y - CloudLayer.Instance.GetCloudHeight(),FloorManager.Instance.roofObject.transform.localPosition.z);
		}
		else
		{
			wasUpperCloudExists = false;
		}
		
		if( uiMissionButton != null )
		{
			uiMissionButton.Hide(true);
		}
		
		if( uiTicketCounter != null )
		{
			uiTicketCounter.InitSetting(uiCamera);
		}

		isPreHelpMark = TutorialManager.Instance.HideMark(true);
	}

	public void BattleReady()
	{
		if( uiBattleReady != null )
		{
			// BattleController.BattleStart runs only when the ready animation finishes, and only
			// if a ready object exists.
			uiBattleReady.Play( delegate { if(BattleController.Instance != null){BattleController.Instance.BattleStart();} } );
		}
	}

	public void BattleStart( bool isTutorialBattle )
	{
		if( uiBattleItem != null )
		{
			uiBattleItem.InitSetting();
		}

		HideEnemyGauge( false );

		gmSpeedButton.Reset();
		gmSpeedButton.Hide( false );

		if( uiMenuBar != null )
		{
			uiMenuBar.Hide( true );
		}

		// The pause button stays hidden in tutorial battles.
		if( pauseButton != null && isTutorialBattle == false )
		{
			pauseButton.Hide( false );
		}
	}

	public void BattleContinue()
	{
		menuButton.Hide( true );

		if( uiBattleItem != null )
		{
			uiBattleItem.Hide( true );
		}

		gmSpeedButton.Reset();
		gmSpeedButton.Hide( true );

		if( uiMenuBar != null )
		{
			// Calls HideMenu rather than Hide, unlike BattleStart and BattleResult.
			uiMenuBar.HideMenu( false );
		}

		if( pauseButton != null )
		{
			pauseButton.Hide( true );
		}
	}

	public void BattleResult()
	{
		if( pauseButton != null )
		{
			pauseButton.Hide( true );
		}
		
		HideEnemyGauge( true );

		if( uiBattleItem != null )
		{
			uiBattleItem.Hide( true );
		}

		gmSpeedButton.Reset();
		gmSpeedButton.Hide( true );

		if( uiMenuBar != null )
		{
			uiMenuBar.Hide( false );
		}

		if( uiTicketCounter != null )
		{
			uiTicketCounter.Hide(true);
		}
	}

	public void BattleEnd()
	{
		HideEnemyGauge( true );

		if( uiTicketCounter != null )
		{
			uiTicketCounter.Hide(true);
		}

		if( todoButton != null )
		{
			todoButton.Hide(false);
		}
		
		menuButton.Hide( false );

		if( uiBattleItem != null )
		{
			uiBattleItem.Hide( true );
		}

		// May show the hunting button again or unlock battles after a win.
		CheckUnLockBattle();

		gmSpeedButton.Reset();
		gmSpeedButton.Hide( true );

		if( uiMenuBar != null )
		{
			uiMenuBar.Hide( false );
		}

		if( pauseButton != null )
		{
			pauseButton.Hide( true );
		}
		
		if( uiMissionButton != null )
		{
			uiMissionButton.Hide(false);
		}

		TutorialManager.Instance.HideMark( isPreHelpMark );
		if( wasUpperCloudExists )
		{
			wasUpperCloudExists = false;
			FloorManager.Instance.CloudDimButtonUP.Show();
			FloorManager.Instance.roofObject.transform.localPosition = new Vector3(FloorManager.Instance.roofObject.transform.localPosition.x,FloorManager.Instance.roofObject.transform.localPosition.y + CloudLayer.Instance.GetCloudHeight(),FloorManager.Instance.roofObject.transform.localPosition.z);
		}
	}

	public void HideEnemyGauge( bool isHidden )
	{
		if( uiEnemyHp != null )
		{
			uiEnemyHp.Hide( isHidden );
		}
	}

	/// <summary>
	/// Returns true only on the call that clears the lock from a win record. Finishing the business
	/// tutorial shows the button but leaves the lock set until such a win exists. When already
	/// unlocked, it only shows the button and returns false.
	/// </summary>
	public bool CheckUnLockBattle()
	{
		if( isLockBattle )
		{
			if( TutorialManager.IsFinish( "t_FinishBusiness" ) )
			{
				UnlockBattle();
			}
			MissionData missionData = MissionLibrary.GetData( 2, 0 );
			if( CrazyTowerDatabaseHelper.Instance != null )
			{
				BattleScoreData battleScoreData = CrazyTowerDatabaseHelper.Instance.SelectBattleInfo(missionData.Id);
				if( battleScoreData != null )
				{
					if( battleScoreData.Win > 0 )
					{
						isLockBattle = false;
						if (!TutorialManager.IsFinish("t_BattleA")) {
							// The first battle tutorial starts on unlock if it has not been
							// finished.
							TutorialManager.Instance.StartTutorial ("t_BattleA", mHunttingButton.gameObject, false, null);
						}
						return true;
					}
				}
			}
		}
		else
		{
			if( mHunttingButton != null ) 
			{
				mHunttingButton.Hide(false);
			}
		}
		return false;
	}
	
	public void UnlockBattle()
	{
		if( mHunttingButton != null ) 
		{
			mHunttingButton.Hide(false);
		}
	}

	private bool isFade = false;
	public bool IsFade { get{ return isFade; } }
	public void StartFade( bool isOut )
	{
		isFade = true;
		StartCoroutine( Fade( isOut ) );
	}

	/// <summary>
	/// Alpha is interpolated over fadeTime. The loop exits once deltaTime reaches 1 without writing
	/// a final value, so the last alpha is slightly short of the target. Example: alpha 0.98, then
	/// time passes 1 and the loop ends. Fade-out leaves the overlay shown at z 13; fade-in hides it
	/// and moves it back to z 18.
	/// </summary>
	IEnumerator Fade( bool isOut )
	{
		HideBackGround( false, new Color32(0,0,0,0), new Vector3(0f, 0f, 13f) );

		float fadeTime = 1f;

		float deltaTime = 0f;
		if( isOut )
		{
			deltaTime = 0f;
			while( deltaTime < 1f )
			{
				Color col = backGround.color;
				col.a = Mathf.Lerp( 0f, 1f, deltaTime/fadeTime );
				backGround.Color = col;
				
				deltaTime += Time.deltaTime;
				
				yield return null;
			}
		}
		else
		{
			deltaTime = 0f;
			while( deltaTime < 1f )
			{
				Color col = backGround.color;
				col.a = Mathf.Lerp( 1f, 0f, deltaTime/fadeTime );
				backGround.Color = col;
				
				deltaTime += Time.deltaTime;

				yield return null;
			}
			HideBackGround( true, new Color32(0,0,0,0), new Vector3(0f, 0f, 18f) );	
		}

		isFade = false;

		yield return null;
	}

	public void ChangeStyle(bool isLuckyTime)
	{
		if( uiMenuBar != null )
		{
			uiMenuBar.ChangeStyle(isLuckyTime);
		}
	}

	public void GenerateMissionBattle()
	{
		if( uiMissionButton == null )
		{
			GameObject obj = Instantiate( Resources.Load( "UIRes/Button/MissionButton" ) ) as GameObject;
			if( obj != null )
			{
				obj.transform.parent = myTransform;
				uiMissionButton = obj.GetComponent<UIMissionButton>();
				uiMissionButton.SetPoint( uiCamera );
				uiMissionButton.SetScale();
			}
		}
	}
	/// <summary>
	/// DestroyImmediate removes the object at once, so IsMissionButtonAvailable returns false
	/// straight after.
	/// </summary>
	public void DeleteMissionBattle()
	{
		if( uiMissionButton != null )
		{
			DestroyImmediate(uiMissionButton.gameObject);
			uiMissionButton = null;
		}
	}

	public void HideMissionButton()
	{
		if( uiMissionButton != null )
		{
			uiMissionButton.Hide(true);
		}
	}

	public bool IsMissionButtonAvailable()
	{
		if( uiMissionButton == null )
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	public void ShowMissionButton()
	{
		if( uiMissionButton != null )
		{
			uiMissionButton.Hide(false);
		}
	}

	public void HideTodoButton()
	{
		if( todoButton != null )
		{
			todoButton.Hide(true);
		}
	}

	public void ShowTodoButton()
	{
		if( todoButton != null )
		{
			todoButton.Hide(false);
		}
	}

	/// <summary>
	/// Creates a new object on every call and keeps no reference to it. It requires Instance.
	/// </summary>
	public static void GenerateMoveFloor( int floor )
	{
		GameObject obj = Instantiate( Resources.Load( "UIRes/MoveFloor" ) ) as GameObject;
		if( obj != null )
		{
			obj.transform.parent = Instance.MyTransform;
			obj.transform.localPosition = Vector3.zero;
			UIMoveFloor moveFloor = obj.GetComponent<UIMoveFloor>();
			if( moveFloor != null )
			{
				moveFloor.Setup( floor );
			}
		}
	}

	/// <summary>
	/// Raid version of InitBattle. It expects GenerateBattle(true) to have run for the mushroom
	/// counter and speed button.
	/// </summary>
	public void InitRaid()
	{
		if( uiMenuBar != null ) uiMenuBar.Hide( true );

		if( todoButton != null ) todoButton.Hide( true );
		if( yamatoButton != null ) yamatoButton.Hide( true );
		if( upperButon != null ) upperButon.Hide( true );
		
		menuButton.Hide( true );
		if( mHunttingButton != null ) mHunttingButton.Hide( true );

		if( uiEnemyHp != null ) uiEnemyHp.Init( uiCamera, true );
		HideEnemyGauge( false );

		isPreHelpMark = TutorialManager.Instance.HideMark( true );

		if( uiMushroomCounter != null )
		{
			uiMushroomCounter.InitSetting( uiCamera );
			uiMushroomCounter.ChangeMushroomGrade( RaidManager.Instance.GetGrade() );
		}

		gmSpeedButton.Reset();
	}

	/// <summary>
	/// whenEnd runs only when the ready animation exists and finishes; otherwise it is never
	/// called.
	/// </summary>
	public void StartBattleReadyProduction( System.Action whenEnd )
	{
		if( uiBattleReady != null )
		{
			uiBattleReady.Play( delegate{ if(whenEnd != null) { whenEnd(); } } );
		}
	}

	public void StartRaidFailureProduction( System.Action whenEnd )
	{
		StartCoroutine( Alarm( 0.5f, whenEnd ) );
	}

	public void HideRaidBattleUI()
	{
		HideMenuBar( true );
		HideEnemyGauge( true );
		HideSkillPanel( true );
		HidePauseButton( true );
		HideMenuButton( true );
		HideHuntingButton( true );
		HideMushroomCounter( true );
	}

	/// <summary>
	/// Ends immediately without waiting when action is null.
	/// </summary>
	IEnumerator Alarm( float wait, System.Action action )
	{
		if( action == null )
		{
			yield break;
		}

		yield return new WaitForSeconds( wait );

		action();

		yield break;
	}

	/// <summary>
	/// Unlike FeedingMode, this creates no breeding menu and always hides the close button. The
	/// camera is moved 0.2 above the target.
	/// </summary>
	public void HatchingMode( int floorId, Transform target, MonsterController monster )
	{
		ApplicationDataManager.AppData.GameMode = 2;

		if( mHunttingButton != null )
		{
			mHunttingButton.Hide( true );
		}
		if( uiMissionButton != null )
		{
			uiMissionButton.Hide( true );
		}
		if( LuckyTimeController.Instance != null )
		{
			LuckyTimeController.Instance.Hide( true );
		}

		SetupCloseButton( this, "CloseFeeding" );
		closeBtn.Hide( true );

		menuButton.Hide( true );
		
		if( todoButton != null )
		{
			todoButton.Hide( true );
		}
		if( yamatoButton != null )
		{
			yamatoButton.Hide( true );
		}

		if( upperButon != null )
		{
			upperButon.Hide( true );
		}

		if( uiMenuBar != null )
		{
			uiMenuBar.HideButton( true );
		}

		if( InputManipulation.Instance != null )
		{
			if( target != null )
			{
				InputManipulation.Instance.CompulsionMovePosition( target.position.y + 0.2f );
			}
			InputManipulation.Instance.ChangeHigherRange( -0.28f );
		}
		if( InfMobileInputManager.Instance != null )
		{
			InfMobileInputManager.Instance.Disable();
		}

		FloorManager.Instance.StartFeedingMode( floorId );
	}

	public void FeedingMode( int floorId, Transform target, MonsterController monster )
	{
		ZDLogger.DebugLog( "FeedingMode: " + floorId );
		ApplicationDataManager.AppData.GameMode = 2;

		if( mHunttingButton != null )
		{
			mHunttingButton.Hide( true );
		}
		if( uiMissionButton != null )
		{
			uiMissionButton.Hide( true );
		}
		if( LuckyTimeController.Instance != null )
		{
			LuckyTimeController.Instance.Hide( true );
		}

		bool isCloseButton = false;
		if( mBreedingModeMenu == null )
		{
			GameObject obj = Instantiate( Resources.Load("UIRes/BreedingModeMenu")) as GameObject;	
			if( obj != null )
			{
				obj.transform.parent = myTransform;
				obj.transform.localPosition = new Vector3( 0f, 0f, 6f );
				mBreedingModeMenu = obj.GetComponent<UIBreedingModeMenu>();
				mBreedingModeMenu.SetPoint( uiCamera );
				mBreedingModeMenu.SetScale();
				
				// Init's result decides the close button. When the menu already existed,
				// isCloseButton stays false and the close button is shown.
				isCloseButton = mBreedingModeMenu.Init( floorId, monster );
			}
		}

		SetupCloseButton( this, "CloseFeeding" );
		if( isCloseButton )
		{
			closeBtn.Hide( true );
		}
		else
		{
			closeBtn.Hide( false );
		}

		menuButton.Hide( true );
		
		if( todoButton != null )
		{
			todoButton.Hide( true );
		}
		if( yamatoButton != null )
		{
			yamatoButton.Hide( true );
		}

		if( upperButon != null )
		{
			upperButon.Hide( true );
		}
		
		if( uiMenuBar != null )
		{
			uiMenuBar.HideButton( true );
		}

		if( InputManipulation.Instance != null )
		{
			if( target != null )
			{
				InputManipulation.Instance.CompulsionMovePosition( target.position.y + 0.2f );
			}
			InputManipulation.Instance.ChangeHigherRange( -0.28f );
		}
		if( InfMobileInputManager.Instance != null )
		{
			InfMobileInputManager.Instance.Disable();
		}

		FloorManager.Instance.StartFeedingMode( floorId );
	}

	public void CloseFeeding()
	{
		// Returns without changes unless the game is in feeding mode. This matters because the
		// close button handler reaches this method by name.
		if( ApplicationDataManager.AppData.IsFeedingMode() == false ) return;

		ZDLogger.DebugLog( "CloseFeeding" );

		ApplicationDataManager.AppData.GameMode = 0;
		
		closeBtn.Hide( true );
		if( mBreedingModeMenu != null )
		{
			Destroy( mBreedingModeMenu.gameObject );
			mBreedingModeMenu = null;
		}
		menuButton.Hide( false );

		if( todoButton != null )
		{
			todoButton.Hide( false );
		}

		if( upperButon != null )
		{
			upperButon.Hide( false );
		}
		
		if( uiMenuBar != null )
		{
			uiMenuBar.HideButton( false );
		}
		
		if( mHunttingButton != null ) 
		{
			mHunttingButton.Hide(false);
		}

		if( uiMissionButton != null )
		{
			uiMissionButton.Hide(false);
		}

		if( InputManipulation.Instance != null )
		{
			InputManipulation.Instance.UpdateHigherRange( true );
		}
		
		if( InfMobileInputManager.Instance != null )
		{
			InfMobileInputManager.Instance.Enable();
		}

		// The lucky-time display returns only while LuckyTime is above 0.
		if( LuckyTimeController.Instance != null && ApplicationDataManager.AppData.LuckyTime > 0)
		{
			LuckyTimeController.Instance.Hide( false );
		}
		
		FloorManager.Instance.EndFeedingMode();
	}

	public void HideTutorialBoard( bool isHidden )
	{
		if( tutorialBoard != null )
		{
			tutorialBoard.Hide( isHidden );
		}
	}

	public void SettingTutorialBoard( string message )
	{
		if( tutorialBoard != null )
		{
			tutorialBoard.Setting( message );
		}
	}
}

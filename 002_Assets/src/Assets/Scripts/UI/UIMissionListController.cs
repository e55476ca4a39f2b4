/*
 * Builds a scrollable list of open missions and sends a tapped row on to a battle info menu.
 * UIMissionListController.Init walks the normal missions, plus URL-scheme missions when the
 * language is Japanese. For each one it reuses or pools a row and calls UIMissionItem.InitSetting
 * with the row's list position and the controller as parent. Each row picks its badges from stored
 * battle scores and the two hunting ids. A tap asks the parent to start "SetData" by name with
 * that position, which selects the row, closes the list and opens "BattleInfoPanel" with the
 * mission id.
 */
using UnityEngine;

public class UIMissionItem : MonoBehaviour
{
	public SpriteText missionNameLabel;
	/// <summary>
	/// Mark sprites; sprite i shows "cm_on" when battleData.getCrazyMenu(i) is nonzero and "cm_off"
	/// otherwise.
	/// </summary>
	public tk2dSprite[] cmList;
	
	private UIListButton button;
	
	private SpriteText newLabel;
	private SpriteText compLabel;
	private SpriteText winLabel;
	private SpriteText winValueLabel;
	
	public tk2dSprite quararixLogo;
	
	private MissionData mMissionData;
	/// <summary>
	/// Position in the scroll list, not the mission id; TapSelect passes it back to the parent.
	/// </summary>
	private int mIndex;
	private MonoBehaviour mParent;
	
	private Transform myTransform;
	
	/// <summary>
	/// Stays false until InitSetting finishes, so Update does not blink the New label on a row that
	/// has not been set up.
	/// </summary>
	private bool isSetup = false;
	
	public MissionData GetMissionData()
	{
		return mMissionData;
	}
	
	// Use this for initialization
	void Awake()
	{
		myTransform = transform;
		
		if(button == null)		button = GetComponent<UIListButton>();
		
		if( newLabel == null )	newLabel = myTransform.Find("New").GetComponent<SpriteText>();
		if( compLabel == null )	compLabel = myTransform.Find("Complete").GetComponent<SpriteText>();
		
		if( winLabel == null )		winLabel = myTransform.Find("Win/WinLabel").GetComponent<SpriteText>();
		if( winValueLabel == null )winValueLabel = myTransform.Find("Win/WinValue").GetComponent<SpriteText>();
		
	}
	
	void Update()
	{
		if(isSetup && newLabel != null && !newLabel.IsHidden())
		{
			Color color = newLabel.color;
			// PingPong over 0.7 makes alpha swing between 1.0 and 0.3 every 1.4 seconds; for
			// example, at t = 0.35 alpha is 0.65, and at t = 0.7 it is 0.3.
			color.a = 1.0f - Mathf.PingPong( Time.time, 0.7f );
			
			newLabel.Color = color;
		}
	}

	public void InitSetting(int index, MissionData data, MonoBehaviour script = null)
	{
		// On null data the row keeps whatever it showed before, including the mission data from an
		// earlier setup.
		if( data == null )
			return;
			
		mIndex = index;
		
		if(button != null)
		{
			button.scriptWithMethodToInvoke = this;
            button.methodToInvoke = "TapSelect";
		}
		
		if( missionNameLabel != null )
			missionNameLabel.Text = data.GetName();
		
		if( compLabel != null )
			compLabel.Hide(true);
		
		// Only types 1, 3 and 4 read battle scores. If no score record exists, the New, win and
		// mark visuals keep their previous state, but Complete is already hidden.
		if( data.Type == 1 || data.Type == 3 || data.Type == 4 )
		{
			BattleScoreData battleData = CrazyTowerDatabaseHelper.Instance.SelectBattleInfo( data.Id );
			if( battleData != null )
			{
				// A positive Attack count gives the played look: New hidden and win count shown.
				// Zero shows New and hides the wins and marks.
				if( battleData.Attack > 0 )
				{
					if( newLabel != null )
						newLabel.Hide(true);
	
					int len = cmList.Length;
					// Only type 1 shows marks: all of them hidden with Complete shown once every
					// mark is done, otherwise each one set on or off.
					if( data.Type == 1 )
					{
						if( battleData.IsCompleteCrazyMenu() )
						{
							if( compLabel != null )	compLabel.Hide(false);
							for( int i=0; i<len; i++ )
							{
								if( cmList[i] != null ) cmList[i].Hide( true );
							}
						}
						else
						{
							for( int i=0; i<len; i++ )
							{
								tk2dSprite sprite = cmList[i];
								
							 	if( sprite != null ) 
								{
									sprite.Hide( false );
									if( battleData.getCrazyMenu( i ) != 0 )
									{
										sprite.spriteId = sprite.GetSpriteIdByName("cm_on");
									}
									else
									{
										sprite.spriteId = sprite.GetSpriteIdByName("cm_off");
									}
								}
							}
						}
					}
					else
					{
						for( int i=0; i<len; i++ )
						{
							if( cmList[i] != null ) cmList[i].Hide( true );
						}
					}
					
					if( winLabel != null )
						winLabel.Hide( false );
					if( winValueLabel != null )
					{
						winValueLabel.Hide( false );
						winValueLabel.Text = battleData.Win.ToString();
					}
				}
				else
				{
					if( newLabel != null )
						newLabel.Hide( false );
					
					if( winLabel != null )
						winLabel.Hide( true );
					if( winValueLabel != null )
						winValueLabel.Hide( true );
						
					foreach(tk2dSprite cm in cmList)
					{
						if( cm != null ) cm.Hide( true );
					}
				}
			}
		}
		else
		{
			if( newLabel != null )
				newLabel.Hide(true);
				
			if( winLabel != null )
						winLabel.Hide(true);
			if( winValueLabel != null )
				winValueLabel.Hide(true);
				
			foreach(tk2dSprite cm in cmList)
			{
				if( cm != null ) cm.Hide( true );
			}
		}
		
		// Hunting missions override the earlier choice: the logo is shown and New and Complete are
		// hidden, while the win labels and marks stay as set above.
		if( data.Id == QuararixManager.Instance.huntingId1
			|| data.Id == QuararixManager.Instance.huntingId2 )
		{
			if( quararixLogo != null )
			{
				quararixLogo.Hide(false);
			}
			
			if( newLabel != null )
				newLabel.Hide(true);
			
			if( compLabel != null )
				compLabel.Hide(true);
		}
		else
		{
			if( quararixLogo != null )
			{
				quararixLogo.Hide( true );
			}
		}
		
		mMissionData = data;
		mParent = script;
		
		isSetup = true;
	}
	
	void TapSelect()
	{
		if( mParent != null )
		{
			// The parent runs its "SetData" member by name with the row position as the argument.
			mParent.StartCoroutine( "SetData", mIndex );
		}
	}
	
	/// <summary>
	/// Leaves cmList and quararixLogo untouched.
	/// </summary>
	void Hide(bool isHidden)
	{
		if( missionNameLabel != null )	missionNameLabel.Hide(isHidden);
		
		if( newLabel != null )		newLabel.Hide(isHidden);
		if( compLabel != null )		compLabel.Hide(isHidden);
		
		if( winLabel != null )		winLabel.Hide(isHidden);
		if( winValueLabel != null )	winValueLabel.Hide(isHidden);
	}

}

public class UIMissionListController : UISubController {
	
	public UICustomScrollList uiScrollList;
	
	private int				mSelectIndex;
	private UIMissionItem	mSelectItem;
	
	private Camera viewCamera;

	/// <summary>
	/// Marks "t_BattleA" finished if it is not, then starts "t_BattleB" pointed at markObject,
	/// which Init sets to the first row.
	/// </summary>
	protected override void CheckTutorial()
	{
		if( TutorialManager.Instance != null )
		{
			if( !TutorialManager.IsFinish( "t_BattleA" ) )
				TutorialManager.Finish( "t_BattleA" );
			
			if( !TutorialManager.IsFinish( "t_BattleB" ) )
				TutorialManager.Instance.StartTutorial( "t_BattleB", markObject, false );
		}
	}

	// Use this for initialization
	public override void Init()
	{
		if( uiScrollList == null )
			return;
		
		// Cleared so that the first row filled in below becomes the tutorial target.
		markObject = null;
		
		viewCamera = UIController.Instance.UIScrollViewCamera;
		if( viewCamera != null )
		{
			viewCamera.orthographicSize = 0.62f;
			// The viewport covers heights 0.17 to 0.79 of the screen (0.17 + 0.62).
			viewCamera.rect = new Rect( 0, 0.17f, 1, 0.62f );
			uiScrollList.renderCamera = viewCamera;
		}
		
		int count = (int)MissionLibrary.NormalMissionCount;
		
		// Counts only rows actually shown, so closed missions leave no gaps; for example, with
		// missions 1 and 3 open and 2 closed, the rows get positions 0 and 1.
		int listIndex = 0;
		for( int i=0; i<count; i++ )
		{
			// Mission numbers are 1-based, hence i+1.
			MissionData data = MissionLibrary.GetData( 1, i+1 );
			if( data == null )
				continue;
			
			if( MissionLibrary.IsOpenMission( data ) == false )
				continue;
			
			// Reuses the row already at this slot; otherwise it takes one from the pool and
			// appends it.
			GameObject obj = uiScrollList.GetObject( listIndex );
			if( obj == null )
			{
				obj = ObjectPoolManager.CreatePooled( poolPrefab );
				uiScrollList.CustomAddItem( obj );
			}
	
			if( obj != null )
			{
				UIMissionItem missionItem = obj.GetComponent<UIMissionItem>();
				if( missionItem != null )
					missionItem.InitSetting( listIndex, data, this );
				
				if( markObject == null )
					markObject = obj;
			}
			
			++listIndex;
		}
		
		if( LibraryManager.IsJapaneseLanguage() )
		{
			// URL-scheme missions follow the normal ones and continue the same listIndex sequence.
			for( int i=0; i<(int)MissionLibrary.URLSchemeCount; i++ )
			{
				MissionData data = MissionLibrary.GetURLSchemeData( i+1 );
				if( data == null )
					continue;
				
				if( MissionLibrary.IsOpenMission( data ) == false )
				    continue;
	
				GameObject obj = uiScrollList.GetObject( listIndex );
				if( obj == null )
				{
					obj = ObjectPoolManager.CreatePooled( poolPrefab );
					uiScrollList.CustomAddItem( obj );
				}
	
				if( obj != null )
				{
					UIMissionItem missionItem = obj.GetComponent<UIMissionItem>();
					if( missionItem != null )
						missionItem.InitSetting( listIndex, data, this );
					
					if( markObject == null )
						markObject = obj;
				}
				
				++listIndex;
			}
		}
				
		// mSelectIndex survives Close, so reopening scrolls back to the last row chosen.
		uiScrollList.ScrollToItem( mSelectIndex, 0.0f );
		
		viewCamera.enabled = true;
		
		isInit = true;
	}

	public override void Close()
	{
		if( viewCamera != null )
		{
			viewCamera.enabled = false;
		}
		
		if( uiScrollList != null )
		{
			uiScrollList.CustomClearList( true );
		}
	}
	
	public override void End()
	{
		Close();
	}
	
	public void SetData(int index)
	{
		// Stored so the next Init scrolls back to this row.
		mSelectIndex = index;
		uiScrollList.SetSelectedItem( index ); 
			
		UIListButton button = (UIListButton)uiScrollList.SelectedItem;
		if( button == null )
			return;
			
		mSelectItem = button.GetComponent<UIMissionItem>();
		if( mSelectItem != null )
		{
			MissionData data = mSelectItem.GetMissionData();
			
			// The list is closed before the info menu opens, which disables the scroll camera and
			// clears the rows.
			Close();
			UIController.Instance.CallMenu( "BattleInfoPanel", data.Id, true, false, true );
		}
	}
}

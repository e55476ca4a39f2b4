/*
 * Fills the build and rebuild menu and carries out the chosen construction. Init reads the floor
 * id from UIController (0 builds a new floor, above 0 rebuilds that floor), sets the title,
 * enables buttons by tutorial stage and counts built floors to decide whether the alert sprite
 * shows. Decide builds or rebuilds, ends the menu, then follows with a jewel bonus popup, the
 * rank-up menu, or an error popup when building fails. Update bobs the visible alert around the
 * position captured in Awake.
 */
using System.Collections;
using UnityEngine;

public class UIBuildMenuController : UISubController
{
	public SpriteText			title = null;
	public UIBuildButton[]		buttonList = new UIBuildButton[5];
	public tk2dSprite			alertSprite;
	/// <summary>
	/// Used by Update: the alert moves between basePosition.y and basePosition.y + distance at a
	/// rate scaled by speed.
	/// </summary>
	public float				speed = 0.1f;
	public float				distance = 0.05f;
	
	int							mFloor = 0;
	/// <summary>
	/// Language keys indexed by industryType, 0 residential through 4 retail, used to name the
	/// industry in Decide's error popup.
	/// </summary>
	string[] industryName = new string [5]
	{
		"BuildMenuResidential",
		"BuildMenuFood",
		"BuildMenuEntertainment",
		"BuildMenuService",
		"BuildMenuRetail"
	};

	Vector3						basePosition = new Vector3 (0, 0, 0);
	
	

	protected override void Awake ()
	{
		base.Awake ();
		
		//初期ポジション設定
		if (alertSprite != null)
		{
			basePosition = alertSprite.transform.localPosition;
		}
	}
	
	
	protected override void CheckTutorial ()
	{
		if (TutorialManager.Instance != null)
		{
		    if (TutorialManager.Instance.IsCurrentHelp ("t_ApartmentA"))
		    {
		        TutorialManager.Instance.EndTutorial ();
		    }
		
		
		    if (TutorialManager.Instance.IsCurrentHelp ("t_BuildRestaurant"))
		    {
		        TutorialManager.Instance.EndTutorial ();
		    }
		    
		    
		    // t_ApartmentB comes first; t_SelectRestaurantA follows only after it and only when
		    // there is a normal avatar. markObject is the button that Init chose to mark.
		    if (TutorialManager.IsFinish ("t_ApartmentB") == false)
		    {
		        TutorialManager.Instance.StartTutorial ("t_ApartmentB", markObject);
		    }
		    else if (TutorialManager.IsFinish ("t_SelectRestaurantA") == false &&
		             AvatarManager.IsNormalAvatar () == true)
		    {
		        TutorialManager.Instance.StartTutorial ("t_SelectRestaurantA", markObject);
		    }
		    
		    
		    // While the alert is visible, t_NeedApartment is started as long as that tutorial is
		    // unfinished.
		    if (alertSprite.IsHidden () == false &&
		        TutorialManager.IsFinish ("t_NeedApartment") == false)
		    {
		        TutorialManager.Instance.StartTutorial ("t_NeedApartment", null);
		    }
		}
	}
	
	
	public override void Init ()
	{
		// Zero means build a new floor; a positive id is the floor to rebuild and also chooses the
		// title.
		mFloor = UIController.Instance.CurrentID;
		if (title != null)
		{
			if (mFloor > 0)
			{
				title.Text = LanguageLibrary.GetText("BuildMenuTitle_REBUILD");
			}
			else
			{
				title.Text = LanguageLibrary.GetText("BuildMenuTitle_BUILD");
			}
		}

		int normalCount = 0;
		int specialCount = 0;
		markObject = null;
		// Every button is re-enabled first and then narrowed by tutorial stage. Before
		// t_ApartmentB only Residential stays enabled and marked; before t_SelectRestaurantA only
		// Food does, and even Food is disabled with a null callback script when there is no normal
		// avatar. Until the business tutorial ends, every button is disabled.
		foreach (UIBuildButton b in buttonList)
		{
			if (b != null)
			{
				b.Enable();
				MonoBehaviour script = this;
				
				if (TutorialManager.IsFinish ("t_ApartmentB") == false)
				{
					if (b.name == "Residential")
					{
						markObject = b.gameObject;
					}
					else
					{
						b.Disable();
					}
				}
				else if (TutorialManager.IsFinish ("t_SelectRestaurantA") == false)
				{
					if (b.name == "Food")
					{
						markObject = b.gameObject;
						
						if (AvatarManager.IsNormalAvatar () == false)
						{
							script = null;
							markObject = null;
							b.Disable();
						}
					}
					else
					{
						b.Disable();
					}
				}
				else if (TutorialManager.IsFinishBusinessTutorial () == false)
				{
					b.Disable();
				}

				b.InitSetting(script);
				
				// Industry type 0 gives the residential count; every other type adds to
				// specialCount.
				if (b.IndustryType == 0)
				{
					normalCount = b.BuildCount;
				}
				else
				{
					specialCount += b.BuildCount;
				}
			}
		}
		
		if (alertSprite != null)
		{
			// The alert shows when there are no residential floors or the other floors exceed 5/3
			// of them. Example: 3 residential and 6 others gives 18 > 15, so it shows; with 4
			// residential, 18 > 20 is false and it hides.
			if ((specialCount * 3) > (normalCount * 5) ||
			    normalCount == 0)
			{
				alertSprite.Hide(false);
			}
			else
			{
				alertSprite.Hide(true);
			}
		}
	}
	
	
	public IEnumerator Decide(int industryType)
	{
		PopUpData popUpData = null;
		string title = string.Empty;
		string message = string.Empty;
		// Rank before building; it is compared afterwards to choose between the bonus popup and
		// the rank-up menu.
		int preRank = GenerateFloorLibrary.GetTowerRank (FloorManager.FloorCount);
		bool isBuilt = false;

		if (mFloor == 0)
		{
			isBuilt = FloorManager.Instance.BuildFloor(industryType, true, false, true);
		}
		else
		{
			isBuilt = FloorManager.Instance.ReBuildFloor(mFloor, industryType);
		}
		
		if (isBuilt == true)
		{
			if (TutorialManager.Instance.IsCurrentHelp ("t_ApartmentB"))
			{
				TutorialManager.Instance.EndTutorial();
			}
			
			
			// Completing the restaurant selection also marks t_BuildFloorError and
			// t_BuildRestaurant as finished.
			if (TutorialManager.Instance.IsCurrentHelp ("t_SelectRestaurantA"))
			{
				TutorialManager.Instance.EndTutorial();
				TutorialManager.Finish ("t_BuildFloorError");
				TutorialManager.Finish ("t_BuildRestaurant");
			}

			UIController.Instance.EndMenu(industryType);

			if (mFloor == 0)
			{
				int rank = GenerateFloorLibrary.GetTowerRank (FloorManager.FloorCount);
				// For a new floor, the bonus jewels for the new floor count are shown when the
				// rank did not change or when MaxDimension is above 0; otherwise the rank-up menu
				// opens.
				if (preRank == rank || MoveTowerDimension.Instance.MaxDimension > 0)
				{
					popUpData = PopUpLibrary.GetData ("BuildFloorBonus");
					if (popUpData != null)
					{
						title = LanguageLibrary.GetText (popUpData.Title);
						message = LanguageLibrary.GetText (popUpData.Text);
						message = string.Format (message, GenerateFloorLibrary.GetBonusJewel (FloorManager.FloorCount));
						
						popup.Setup (title, message, popUpData.Icon, this, false);
						popup.No = 0;
						popup.Hide (false);
					}
				}
				else
				{
					UIController.Instance.CallMenu ("RankUpMenuPanel", 0);
				}
			}
		}
		else
		{
			// A false result from BuildFloor or ReBuildFloor is reported with the
			// BuildMaxIndustryText popup, naming the industry through industryName.
			popUpData = PopUpLibrary.GetData ("BuildMaxIndustryText");
			if (popUpData != null)
			{
				title = LanguageLibrary.GetText (popUpData.Title);
				message = LanguageLibrary.GetText (popUpData.Text);
				message = string.Format (message, LanguageLibrary.GetText (industryName [industryType]));
				popup.Setup (title, message, popUpData.Icon, this, false);
				popup.Hide (false);
			}
		}

		// All the work runs on the coroutine's first step, before this single yield.
		yield return null;
	}
	

	protected override void TapPopUpNextButton()
	{
		popup.Hide(true);
	}

	void Update ()
	{
		if (alertSprite != null && alertSprite.IsHidden () == false)
		{
			Vector3 position = alertSprite.transform.localPosition;
			// PingPong moves between 0 and distance as Time.time*speed grows; with speed 0.1 and
			// distance 0.05, each rise or fall takes 0.5 seconds.
			position.y = basePosition.y + Mathf.PingPong (Time.time*speed, distance);
			
			alertSprite.transform.localPosition = position;
		}
	}
}

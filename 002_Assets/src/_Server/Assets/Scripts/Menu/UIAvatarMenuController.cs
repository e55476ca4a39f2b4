/*
 * Shows one avatar's profile panel and the actions on it. Init reads the avatar id from
 * UIController, poses the avatar model and calls InitSetting, which fills the name, job, four
 * industry stats, social icons, button callbacks and favorite-industry highlight from AvatarData.
 * The evict button opens a confirmation popup through CallPopUpMenu, which stores isEvict so that
 * TapPopUpNextButton later calls EvictAvatar or DismissalAvatar. Close, End and Disable each
 * delete the avatar model when one is assigned, and Reset reruns Init.
 */
using UnityEngine;

public class UIAvatarMenuController : UISubController
{
	public UIAvatar				uiAvatar;
	public ThumbnailController	thumbnailCtrl;
	public UISpriteGroupButton	dressup;
	public UISpriteGroupButton	work;
	public UISpriteGroupButton	evict;
	public SpriteText[]			spriteTexts = null;
	public SpriteText			favoriteLabel = null;
	public tk2dSprite			tension = null;
	public AudioClip			seButton = null;

	/// <summary>
	/// Set by CallPopUpMenu and read by TapPopUpNextButton to choose eviction (true) or dismissal
	/// (false) once the popup's next button is tapped.
	/// </summary>
	bool						  isEvict = false;
	/// <summary>
	/// Copied from UIController in Init; every later AvatarData lookup in this class uses it.
	/// </summary>
	string						  avatarId = string.Empty;
	Transform					  myTransform = null;
	/// <summary>
	/// Frame sprites for the four industries in the order 0 Food, 1 Entertainment, 2 Service, 3
	/// Retail; statusLabels uses the same order and InitSetting highlights one frame.
	/// </summary>
	tk2dSprite[]				  status = new tk2dSprite[4];
	SpriteText[]				  statusLabels = new SpriteText[4];
	
	
	
	protected override void Awake()
	{
		base.Awake();
		
		myTransform = transform;
		// Each child is looked up only while its slot is still empty, so a repeated Awake keeps
		// existing references. A missing path makes Find return null, and the GetComponent call on
		// it then throws.
		Transform statusTr = myTransform.Find("Base/Status");
		if (status[0] == null) status[0] = statusTr.Find("Food/Frame").GetComponent<tk2dSprite>();
		if (status[1] == null) status[1] = statusTr.Find("Entertainment/Frame").GetComponent<tk2dSprite>();
		if (status[2] == null) status[2] = statusTr.Find("Service/Frame").GetComponent<tk2dSprite>();
		if (status[3] == null) status[3] = statusTr.Find("Retail/Frame").GetComponent<tk2dSprite>();
		if (statusLabels[0] == null) statusLabels[0] = statusTr.Find("Food/FoodValue").GetComponent<SpriteText>();
		if (statusLabels[1] == null) statusLabels[1] = statusTr.Find("Entertainment/EnterValue").GetComponent<SpriteText>();
		if (statusLabels[2] == null) statusLabels[2] = statusTr.Find("Service/ServiceValue").GetComponent<SpriteText>();
		if (statusLabels[3] == null) statusLabels[3] = statusTr.Find("Retail/RetailValue").GetComponent<SpriteText>();
	}
	
	
	protected override void CheckTutorial()
	{
		// Once t_BuildRestaurantB is done but t_Proper is not, any running t_Neet help is ended
		// and the work button is marked for t_Hope, or for t_Proper when t_Hope is already
		// finished.
		if(TutorialManager.IsFinish("t_Proper") == false) {
		    if (TutorialManager.IsFinish("t_BuildRestaurantB"))
		    {
		        if (TutorialManager.Instance.IsCurrentHelp("t_Neet"))
		        {
		            TutorialManager.Instance.EndTutorial();
		        }
		        
		        if (TutorialManager.IsFinish("t_Hope"))
		        {
		            TutorialManager.Instance.StartTutorial("t_Proper", work.gameObject);
		        }
		        else
		        {
		            TutorialManager.Instance.StartTutorial("t_Hope", work.gameObject);
		        }
		    }
		}


		// Eviction stays locked until the business tutorial is finished.
		if (TutorialManager.IsFinishBusinessTutorial() == false && evict != null)
		{
			evict.button.controlIsEnabled = false;
		}
	}
	
	
	public override void Init()
	{
		avatarId = UIController.Instance.AvatarId;
		if (uiAvatar != null)
		{
			uiAvatar.Setting(avatarId, "wait");
		}

		InitSetting();
	}
	

	public override void Close()
	{
		if (uiAvatar != null)
		{
			uiAvatar.DeleteObject();
		}
	}

	
	public override void End()
	{
		Close();
	}
	
	
	public override void Disable()
	{
		if (uiAvatar != null)
		{
			uiAvatar.DeleteObject();
		}
	}
	
	
	public void InitSetting()
	{
		AvatarData data = AvatarManager.GetAvatarData(avatarId);

		// Only children named AvatarName or AvatarJob get text; any other name leaves message
		// empty, so that label is left untouched. AvatarJobName fills color through ref, so the
		// job line takes the job's color while the name stays white.
		foreach (SpriteText spriteText in spriteTexts)
		{
			if (spriteText != null)
			{
				Color color = Color.white;
				string message = string.Empty;

				switch (spriteText.name)
				{
				case "AvatarName":
					message = data.AvatarName;
					break;
					
				case "AvatarJob":
					message = LanguageLibrary.GetText("JobLabel");
					message = string.Format(message, data.AvatarJobName(ref color));
					break;

				default : 
					break;
				}
				
				if (message != string.Empty)
				{
					spriteText.color = color;
					spriteText.Text = message;
				}
			}
		}

		// Each stat label takes its industry's color and the avatar's value in that industry, in
		// the same index order as status.
		statusLabels[0].color = Constants.IndustryColor.Food;
		statusLabels[0].Text = data.Food.ToString();
		statusLabels[1].color = Constants.IndustryColor.Entertainment;
		statusLabels[1].Text = data.Entertainment.ToString();
		statusLabels[2].color = Constants.IndustryColor.Service;
		statusLabels[2].Text = data.Service.ToString();
		statusLabels[3].color = Constants.IndustryColor.Retail;
		statusLabels[3].Text = data.Retail.ToString();

		if (data != null && thumbnailCtrl != null)
		{
			thumbnailCtrl.Hide(true);
			thumbnailCtrl.ShowIcon(data.FacebookId, data.TwitterId);
		}

		if (dressup != null)
		{
			// Buttons call back into this component by method name, so renaming DressupButton,
			// WorkButton or EvictButton silently breaks the link. Dressup is enabled only when
			// IsNormal is true.
			dressup.button.scriptWithMethodToInvoke = this;
			dressup.button.methodToInvoke = "DressupButton";
			dressup.Hide(false);

			if (data.IsNormal)
			{
				dressup.button.controlIsEnabled = true;
			}
			else
			{
				dressup.button.controlIsEnabled = false;
			}
		}

		if (work != null)
		{
			work.button.scriptWithMethodToInvoke = this;
			work.button.methodToInvoke = "WorkButton";
			work.Hide(false);
		}

		if (evict != null)
		{
			evict.button.scriptWithMethodToInvoke = this;
			evict.button.methodToInvoke = "EvictButton";
			// Evict is first enabled and then set again from IsNormal, so it ends up enabled only
			// for avatars whose IsNormal is true.
			evict.button.controlIsEnabled = true;
			evict.Hide(false);

			if (data.IsNormal)
			{
				evict.button.controlIsEnabled = true;
			}
			else
			{
				evict.button.controlIsEnabled = false;
			}
		}

		// FavoriteIndustry 1 to 4 maps to status index 0 to 3, and any other value leaves
		// targetIndex at 0, which highlights Food. Example: FavoriteIndustry 3 gives index 2, the
		// Service frame.
		int targetIndex = 0;
		switch (data.FavoriteIndustry)
		{
		case 1 : targetIndex = 0; break;
		case 2 : targetIndex = 1; break;
		case 3 : targetIndex = 2; break;
		case 4 : targetIndex = 3; break;
		}
		
		int butttonNumber = 0;
		foreach (tk2dSprite a in status)
		{
			if (a != null)
			{
				// The favorite frame switches to square4, drops by 0.04 and adopts favoriteLabel
				// as a child so the label moves with it. Every other frame is reset to statuswaku
				// at the origin, which clears an earlier highlight when the panel is refilled.
				if (targetIndex == butttonNumber)
				{
					a.spriteId = a.GetSpriteIdByName("square4");
					a.transform.localPosition = new Vector3(0f, -0.04f, 0f);
					
					favoriteLabel.transform.parent = a.transform;
					favoriteLabel.transform.localPosition = new Vector3(-0.01f, -0.1051f, -0.1f);
				}
				else
				{
					a.spriteId = a.GetSpriteIdByName ("statuswaku");
					a.transform.localPosition = Vector3.zero;
				}
			}
			
			++butttonNumber;
		}

		if (favoriteLabel != null)
		{
			favoriteLabel.Text = LanguageLibrary.GetText("FavoriteIndustryLabel");
		}

		if (tension != null)
		{
			tension.spriteId = tension.GetSpriteIdByName (data.GetTensionIconImageName (false));
		}
	}
	
	
	public void DressupButton()
	{
	    // Passes the current UIController id on to the dressup menu.
	    int num = UIController.Instance.CurrentID;
		UIController.Instance.CallMenu("DressupMenuPanel", num);
	}
	

	public void EvictButton()
	{
		// Always opens the eviction variant; the dismissal text in CallPopUpMenu is reached only
		// when a caller passes false.
		CallPopUpMenu(true);
		BriterenSoundManager.playSe(seButton);
	}
	
	
	public void WorkButton()
	{
		UIController.Instance.CallMenu("WorkMenuPanel", 0);
	}
	

	public override void Reset ()
	{
		Init();
	}
	

	protected override void TapPopUpNextButton()
	{
		// The failure text is prepared before either action runs, so it is ready if EvictAvatar or
		// DismissalAvatar returns false. On success the popup is hidden instead: eviction ends the
		// menu with -1, while dismissal only closes it.
		AvatarData avatarData = AvatarManager.GetAvatarData(avatarId);
		string title = string.Empty;
		string message = string.Empty;
		string iconName = string.Empty;
		
		PopUpData popUpData = PopUpLibrary.GetData("EmproyErrorDelivering");
		if (popUpData != null)
		{
			title = LanguageLibrary.GetText(popUpData.Title);
			message = LanguageLibrary.GetText(popUpData.Text);
			message = string.Format(message, avatarData.AvatarName);
			iconName = popUpData.Icon;
		}

	    if (isEvict)
		{
			if (FloorManager.Instance.EvictAvatar(avatarId))
			{
				popup.Hide(true);
				UIController.Instance.EndMenu(-1);
			}
			else
			{
				// Replaces the confirmation text in the same popup with the error message.
				popup.Setup(title, message, iconName, this, false);
			}
		}
		else
		{
			if (FloorManager.Instance.DismissalAvatar(avatarId, false))
			{
				popup.Hide(true);
				UIController.Instance.CloseMenu();
			}
			else
			{
				popup.Setup(title, message, iconName, this, false);
			}
		}
	}
	
	
	protected override void TapPopUpBackButton()
	{
		ClosePopUpMenu();
	}
	

	public void CallPopUpMenu(bool _isEvict)
	{
		// Stored so that the popup's next button later runs the matching action.
		isEvict = _isEvict;
		AvatarData avatarData = AvatarManager.GetAvatarData(avatarId);
		PopUpData popUpData = null;
		string message = string.Empty;

		// Eviction text takes only the name as {0}; dismissal text takes the name and then the job
		// name as {0} and {1}.
		if (isEvict)
		{
			popUpData = PopUpLibrary.GetData ("EvictText");
			message = string.Format (LanguageLibrary.GetText (popUpData.Text), avatarData.AvatarName);
		}
		else
		{
			popUpData = PopUpLibrary.GetData ("DismissalText");
			Color color = Color.white;
			message = string.Format (LanguageLibrary.GetText (popUpData.Text), avatarData.AvatarName, avatarData.AvatarJobName(ref color));
		}
		
		if (popUpData != null)
		{
			string title = LanguageLibrary.GetText(popUpData.Title);
			
			popup.Setup (title, message, popUpData.Icon, this, true);
			popup.Hide (false);
		}
	}

	public void ClosePopUpMenu()
	{
		popup.Hide(true);
	}
}

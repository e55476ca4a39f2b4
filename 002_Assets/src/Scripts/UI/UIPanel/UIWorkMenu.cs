/*
 * List row showing where an avatar could work: a floor's shop name, industry icon and filled staff
 * slots, or a jobless entry when there is no floor. Tapping it dismisses the avatar from the
 * jobless row, hires a jobless avatar at once, or asks before moving a working avatar, with popup
 * numbers 0 and 1 telling the confirm actions apart. A failed dismissal or hire shows an error
 * popup numbered 2.
 */
using UnityEngine;

public class UIWorkMenu : MonoBehaviour, IPopUpListener
{
	private UIListButton		button;
	private tk2dSprite 			frame;
	private tk2dSprite 			icon;
	private tk2dSprite[] 		numberIcons = new tk2dSprite[3];
	private SpriteText			work;
	
	private Transform myTransform;
	
	private string mAvatarId  = string.Empty;
	private AvatarData mAvatarData;
	private FloorData mFloorData;
	private ShopData mShopData;
	private UIPopUpMenu popup;
	
	private void Awake()
	{
		myTransform = transform;
		
		if(button == null)
		button = GetComponent<UIListButton>();
		
		// Children are found by fixed paths; the three staff icons are named 1 to 3 under
		// Frame/NumberIcon.
		if(frame == null)
		frame = myTransform.Find("Frame").GetComponent<tk2dSprite>();
		
		if(icon == null)
		icon = myTransform.Find("Frame/Icon").GetComponent<tk2dSprite>();
		
		if(work == null)
		work = myTransform.Find("Frame/WorkLabel").GetComponent<SpriteText>();
		
		for(int i = 0; i < 3; ++i)
		{
			if(numberIcons[i] == null)
			numberIcons[i] = myTransform.Find("Frame/NumberIcon/"+(i+1)).GetComponent<tk2dSprite>();
		}
		
	}
	
	private void Start()
	{
		if(button != null)
		{
			button.scriptWithMethodToInvoke = this;
			button.methodToInvoke = "TapButton";
		}
	}
	
	//初期化用
	public void InitSetting(string avatarId, AvatarData avd, FloorData fd)
	{
		//サイズを変更
		float sizex = 0;
		float sizey = 0;
		// The button's hit area is sized to the frame mesh.
		frame.GetMeshSize(ref sizex, ref sizey);
		button.Setup(sizex, sizey);
		
		mAvatarId = avatarId;
		mAvatarData = avd;
		mFloorData = fd;
		
		//メッセージ系の初期化
		if(fd == null)
		{
			work.color = Color.white;
			work.Text = LanguageLibrary.GetText("WorkJoblessLabel");
			icon.Hide(true);
			
			for(int i= 0; i < 3;++i)
			numberIcons[i].Hide(true);
		}
		else
		{
			// Shop data is looked up by the floor's id and also supplies the icon name.
			mShopData = ShopLibrary.GetData(mFloorData.FloorId);
			
			work.color = mShopData.IndustryColor;
			work.Text = mShopData.GetName(MoveTowerDimension.Instance.CurrentDimension);
			
			string iconName = mShopData.GetIndustryImageName();
			icon.spriteId = icon.GetSpriteIdByName(iconName);
			icon.Hide(false);
			
			for(int i= 0; i < 3;++i)
			{
				// Slots below ParticipantNumber show staff_on, so 2 participants give on, on, off.
				if(i < mFloorData.ParticipantNumber)
				numberIcons[i].spriteId = numberIcons[i].GetSpriteIdByName("staff_on");
				else
				numberIcons[i].spriteId = numberIcons[i].GetSpriteIdByName("staff_off");
				numberIcons[i].Hide(false);
			}
		}
	}
	
	private void TapButton()
	{
		PopUpData pData = null;
		
		string title = string.Empty;
		string mess = string.Empty;
		Color escapeColor = Color.white;
		
		if(mFloorData == null)//無職
		{
			// The message fills in the avatar's name and job name.
			pData = PopUpLibrary.GetData("DismissalText");
			mess = string.Format(LanguageLibrary.GetText(pData.Text), mAvatarData.AvatarName, mAvatarData.AvatarJobName(ref escapeColor));
		}
		else if(mAvatarData.IsJobless())//アバターが無職
		{
			// A jobless avatar is hired directly with no popup, also ending the store-selection
			// tutorial when it is the current help.
			if(TutorialManager.Instance.IsCurrentHelp("t_selectstore"))
				TutorialManager.Instance.EndTutorial();

			FloorManager.Instance.EmployAvatar(mFloorData.Floor,mAvatarId);
			UIController.Instance.EndMenu(-1,true);
			return;
		}
		else
		{//移動確認用
			pData = PopUpLibrary.GetData("EmproyChangeJobText");
			
			FloorData avatarWorkFloorData = FloorManager.GetFloorData ( mAvatarData.WorkFloor );
			// The message names the shop of the avatar's current floor; if that floor is not found
			// the message stays empty.
			if ( null != avatarWorkFloorData )
			{
				ShopData avatarWorkData = ShopLibrary.GetData( avatarWorkFloorData.FloorId );
				mess = string.Format(LanguageLibrary.GetText(pData.Text), avatarWorkData.GetName(MoveTowerDimension.Instance.CurrentDimension));
			}
		}
		
		if(pData != null)title = LanguageLibrary.GetText(pData.Title);
		
		// Popup number 0 confirms dismissal and 1 confirms the move; TapPopUpNextButton branches
		// on it.
		popup = UIController.Instance.CallPopUp(title, mess, pData.Icon, this, true, (mFloorData == null) ? 0 : 1, true, false);
	}
	
	public void TapPopUpNextButton()
	{
		popup.Hide(true);
		
		bool isError = false;
		if(popup.No == 0)
		{
			isError = !FloorManager.Instance.DismissalAvatar(mAvatarId,false);
		}
		else if(popup.No == 1)
		{
			int res = FloorManager.Instance.EmployAvatar(mFloorData.Floor,mAvatarId);
			// A negative result from EmployAvatar counts as failure.
			if(res < 0)
				isError = true;
		}
		
		if(isError)
		{
			PopUpData errorData = PopUpLibrary.GetData("EmproyErrorDelivering");
			
			if(errorData != null)
			{
				string title = LanguageLibrary.GetText(errorData.Title);
				string mess = LanguageLibrary.GetText(errorData.Text);
				mess = string.Format(mess, mAvatarData.AvatarName);
				// Number 2 matches neither action, so confirming this error popup only hides it
				// and ends the menu.
				popup = UIController.Instance.CallPopUp(title, mess, errorData.Icon, this, false, 2, true, false);
			}
		}
		else
		{
			UIController.Instance.EndMenu(-1,true);
		}
	}

	public void TapPopUpBackButton()
	{
		popup.Hide(true);
	}
	
	public void TapPopUpCloseButton()
	{
		popup.Hide(true);
	}
}

using System;
using UnityEngine;

// Upgrade floor button(Industry text)
// Yes/No dialog for upgrade floor purchase
// Play upgrade theme on enable of this object
public class UIUpgradeButton : MonoBehaviour, IPopUpListener
{
	public AudioClip seButton; // playSE on tap button
	public AudioClip seUpgrade; // playSE on tap upgrade yes button

	// this ui upgrade button's floor
	private FloorData fd = null;

	// Upgrade button object
	UISpriteGroupButton group = null;
	
	// On tap this button firstly,
	// popup is open for upgrade check
	private UIPopUpMenu popup = null;
	private string shopName = string.Empty;
	private Color industryColor = new Color(0, 0, 0, 0);
	private int needJewel = 0;
	
	// call back on tap upgrade yes button on popup
	private MonoBehaviour mParent = null;

	// Use this for initialization
	void Awake()
	{
		if(group == null)
		{
			group = GetComponent<UISpriteGroupButton>();
		}
	}
	
	// Set up tap this upgrade button firstly,
	// set up call back object and arguments
	public void Setup(FloorData floorData, MonoBehaviour src, string _shopName, Color col)
	{
		fd = floorData;
		mParent = src;
		shopName = _shopName;
		industryColor = col;
		
		if(group != null)
		{
			group.button.scriptWithMethodToInvoke = this;
			group.button.methodToInvoke = "CheckUpgrade";
			group.button.Text = LanguageLibrary.GetText("FloorLevelUp");
		}
	}
	
	// call by tap this object
	// Check user jewels and floor upgrade condition
	// Open popup menu UpgradeFloor if condition is sufficient 
	// or LimitUpgradeFloor
	public void CheckUpgrade()
	{
		// push effect sound
		BriterenSoundManager.playSe(seButton, 1.0f, 1.0f, false, 1);
		
		bool isUpgrade = false;
		needJewel = 0;
		
		// user ownd floor check need upgrade jewel
		if( fd.IsResidential() )
		{
			ResidentialFloorData rd = (ResidentialFloorData)fd;
			needJewel = rd.CalcNeedUpgradeJewel();
			isUpgrade = rd.IsUpgrade();
		}
		else
		{
			CommercialFloorData pd = (CommercialFloorData)fd;
			needJewel = pd.CalcNeedUpgradeJewel();
			isUpgrade = pd.IsUpgrade();
		}
		
		// create popup menu
		PopUpData pud = null;
		string title = string.Empty;
		string text = string.Empty;
		
		// can upgrade,
		// open UpgradeFloor popupmenu
		if(isUpgrade)
		{
			pud = PopUpLibrary.GetData("UpgradeFloor");
			if(pud != null)
			{
				title = LanguageLibrary.GetText(pud.Title);
				text = string.Format(LanguageLibrary.GetText(pud.Text), 
				                     industryColor.ToString(), 
				                     shopName,
				                     needJewel);
					
				popup = UIController.Instance.CallPopUp(title, text, pud.Icon,
				                                        this,
				                                        isBackButton:true,
				                                        no:0,
				                                        isAdd:true);	
			}
		}
		// opposite case,
		// open LimitUpgradeFloor popup menu
		else
		{
			pud = PopUpLibrary.GetData("LimitUpgradeFloor");
			if(pud != null)
			{
				title = LanguageLibrary.GetText(pud.Title);
				text = LanguageLibrary.GetText(pud.Text);
					
				popup = UIController.Instance.CallPopUp(title, text, pud.Icon,
				                                        this,
				                                        isBackButton:false,
				                                        no:2,
				                                        isAdd:true);
			}
		}
	}
	
	// Tap yes button on UpgradeFloor's popup object
	// Execute Upgrade Floor
	public void DecideUpgrade()
	{
		// push effect sound
		BriterenSoundManager.playSe(seUpgrade, 1.0f, 1.0f, false, 1);
		
		// do level up ownd floor
		if( fd.IsResidential() )
		{
			ResidentialFloorData rd = (ResidentialFloorData)fd;
			rd.Upgrade();
		}
		else
		{
			CommercialFloorData pd = (CommercialFloorData)fd;
			pd.Upgrade();
		}
		
		// use user's jewels for floor level up
		ApplicationData appData = ApplicationDataManager.AppData;
		appData.AddJewel(-needJewel, 80);
		
		// save table of upgraded ownd floor data to users.db
		CrazyTowerDatabaseHelper.Instance.UpgradeFloor(fd);
		
		// refresh ui text object with upgrade informations
		if(mParent != null)
		{
			mParent.Invoke("Reset", 0.0f);
		}
	}
	
	// Popup yes button item event handler
	public void TapPopUpNextButton()
	{
		if(popup != null)
		{
			popup.Hide(true);
			
			// popup's No member: not use as a No Index
			int tapBtnIndex = popup.No;
			popup = null;
			
			if(tapBtnIndex == 0)
			{
				ApplicationData appData = ApplicationDataManager.AppData;			
				if(appData.IsSubJewel(needJewel) == true)
				{
					DecideUpgrade();
				}
				else
				{
					// Insufficient Jewel, Goto Get Jewel Menu
					popup = UIController.InsufficientJewel(1, this);
					popup.Hide(false);
				}
			}
			else if(tapBtnIndex == 1)
			{
				UIController.Instance.CallMenu("JewelMenuPanel",
											   0,
											   isAdd:true,
											   isCloseBtn:false, isSePlay:true);
			}
		}
	}

	// Popup no button item event handler
	public void TapPopUpBackButton()
	{
		if(popup != null)
		{
			popup.Hide(true);
			popup = null;
		}
	}
	
	// do close popupmenu by tap close button
	// equal to tap no button
	public void TapPopUpCloseButton()
	{
		TapPopUpBackButton();
	}

	// Disable upgrade button object
	public void Disable()
	{
		group.button.controlIsEnabled = false;
	}

	// Enable upgrade button object
	public void Enable()
	{
		group.button.controlIsEnabled = true;
	}
}

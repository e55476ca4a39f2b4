/*
 * Runs one shop row that buys the next level of a battle item for jewels. InitSetting wires the
 * buy button and draws the icon, name, level and price from Level(). TapButton opens a "UseJewel"
 * confirm popup with this row as listener. When TapPopUpNextButton gets popup No 0, it runs
 * CheckUpgrade, which spends the price and calls Upgrade; any other No opens the jewel menu.
 * Level() also sets JewelId, which CheckUpgrade passes with the spend.
 */
using UnityEngine;

public class UIUpgradeMenu : MonoBehaviour, IPopUpListener
{
	public AudioClip seButton;
	public AudioClip seUpgrade;
	
	private Transform myTransform;
	private ApplicationData myAppData;
	
	private UIButton button;
	
	private tk2dSprite itemIcon;
	private SpriteText  nextLabel;
	
	private SpriteText itemNameLabel;
	private SpriteText infoLabel;
	
	private SpriteText priceLabel;
	
	private tk2dSprite jewelIcon;
	
	protected UIPopUpMenu popup;
	
	/// <summary>
	/// Selects the stored level: 0 for charge, 1 for cost, 2 to 5 for BattleItemLevel[0..3]. The
	/// default 6 matches no case, so Level() returns 1.
	/// </summary>
	public int type = 6;
	/// <summary>
	/// The price to buy past level n is prices[n-1]. The array length also sets limitLevel, which
	/// is 3 by default.
	/// </summary>
	public int[] prices = { 25, 100, 200 };
	
	public string itemLabelKey = string.Empty;
	public string itemInfoKey = string.Empty;
	
	private int limitLevel = 1;
	/// <summary>
	/// Set only as a side effect of Level(); type 1 leaves it unchanged.
	/// </summary>
	private int JewelId = 0;
	
	// Use this for initialization
	void Awake()
	{
		myTransform = transform;
		
		if( button == null )
			button = myTransform.Find("BuyButton").GetComponent<UIButton>();
		
		if( itemNameLabel == null )
			itemNameLabel = myTransform.Find("ItemLabel").GetComponent<SpriteText>();
		
		if( infoLabel == null )
			infoLabel = myTransform.Find("ItemInfo").GetComponent<SpriteText>();
		
		if( priceLabel == null )
			priceLabel = myTransform.Find("Price").GetComponent<SpriteText>();
		
		if( itemIcon == null )
			itemIcon = myTransform.Find("ItemIcon").GetComponent<tk2dSprite>();
		
		if( nextLabel == null )
		{
			Transform trans = myTransform.Find("ItemIcon/Next");
			if( trans != null ) nextLabel = trans.GetComponent<SpriteText>();
		}
		
		if( jewelIcon == null )
			jewelIcon = myTransform.Find("JewelIcon").GetComponent<tk2dSprite>();
		
		myAppData = ApplicationDataManager.AppData;
		
		limitLevel = prices.Length;
	}
	
	public void InitSetting()
	{
		if( button != null )
		{
			button.Setup( 0.97f, 0.2f );
			button.scriptWithMethodToInvoke = this;
			button.methodToInvoke = "TapButton";
		}
		
		int level = Level();
		if( itemIcon != null )
		{
			if(type == 0)
				itemIcon.spriteId = itemIcon.GetSpriteIdByName("btArmIcon"+(level+1));
			else if(type == 1)
				itemIcon.spriteId = itemIcon.GetSpriteIdByName("btTankIcon"+(level+1));
		}
		
		string label = LanguageLibrary.GetText( itemLabelKey );
		itemNameLabel.Text = label + " Lv" + level.ToString();
		
		infoLabel.Text = LanguageLibrary.GetText( itemInfoKey );
		
		// With the default three prices, level 3 still shows a price of 200, while level 4 hides
		// buying and Hide swaps the name for the "UpgradeMax" text.
		if( level > limitLevel )
		{
			Hide(true);
		}
		else
		{
			Hide(false);
			
			if( priceLabel != null )
			{
				int price = prices[level-1];
				priceLabel.Text = price.ToString();
			}
		}
	}
	
	public void Hide(bool isHidden)
	{
		button.Hide(isHidden);
		if( itemIcon != null )	itemIcon.Hide(isHidden);
		if( nextLabel != null )	nextLabel.Hide(isHidden);
		if( priceLabel != null )priceLabel.Hide(isHidden);
		if( jewelIcon != null )	jewelIcon.Hide(isHidden);
		
		if( itemNameLabel != null && isHidden ) itemNameLabel.Text = LanguageLibrary.GetText("UpgradeMax");
	}
	
	void TapButton()
	{
		BriterenSoundManager.playSe( seButton );
		
		PopUpData data = PopUpLibrary.GetData( "UseJewel" );
		if( data != null )
		{
 			int level = Level();
			
			string title = LanguageLibrary.GetText( data.Title );
			// The price goes into the localized text as format argument 0.
			string text = string.Format( LanguageLibrary.GetText( data.Text ), prices[level-1] );
	
			popup = UIController.Instance.CallPopUp( title, text, data.Icon, this, true );
		}
	}
	
	private int Level()
	{
		int level = 0;
		switch(type)
		{
			case 0:
				level = myAppData.BattleItemChargeLevel;
				JewelId = 1;
				break;
				
			case 1:
				level = myAppData.BattleItemCostLevel;
				break;
				
			case 2:
				level = myAppData.BattleItemLevel[0];
				JewelId = 2;
				break;
			
			case 3:
				level = myAppData.BattleItemLevel[1];
				JewelId = 3;
				break;
				
			case 4:
				level = myAppData.BattleItemLevel[2];
				JewelId = 4;
				break;
				
			case 5:
				level = myAppData.BattleItemLevel[3];
				JewelId = 5;
				break;
		}
		
		// An unset or zero level counts as 1, so the first buy costs prices[0].
		if( level <= 0 ) level = 1;
		return level;
	}
	
	void CheckUpgrade()
	{
		int level = Level();
		int price = prices[level-1];
		
		// If the player cannot pay, the insufficient-jewel popup also reports back to this row, so
		// TapPopUpNextButton handles both popups.
		if( myAppData.IsSubJewel( price ) )
		{
			myAppData.AddJewel( -price, JewelId );
			Upgrade();
		}
		else
		{
			popup = UIController.InsufficientJewel( 1, this );
		}
	}
	
	private void Upgrade()
	{
		BriterenSoundManager.playSe( seUpgrade );
		
		int level = 0;
		switch(type)
		{
			// Type 0 raises both charge and cost levels, and level ends as the new cost level,
			// which the label and price then use.
			case 0:
				level = myAppData.BattleItemChargeLevel + 1;
				myAppData.BattleItemChargeLevel = level;

				level = myAppData.BattleItemCostLevel + 1;
				myAppData.BattleItemCostLevel = level;
				break;
				
			case 2:
				level = myAppData.BattleItemLevel[0] + 1;
				myAppData.BattleItemLevel[0] = level;
				break;
			
			case 3:
				level = myAppData.BattleItemLevel[1] + 1;
				myAppData.BattleItemLevel[1] = level;
				break;
				
			case 4:
				level = myAppData.BattleItemLevel[2] + 1;
				myAppData.BattleItemLevel[2] = level;
				break;
				
			case 5:
				level = myAppData.BattleItemLevel[3] + 1;
				myAppData.BattleItemLevel[3] = level;
				break;
		}
		
		// Tells the database about the upgrade by type after the stored levels change.
		CrazyTowerDatabaseHelper.Instance.UpgradeWeapons( type );
			
		string label = LanguageLibrary.GetText( itemLabelKey );
		
		itemNameLabel.Text = label + " Lv" + level.ToString();
		
		if( level > limitLevel )
		{
			Hide(true);
		}
		else
		{
			if( priceLabel != null )
			{
				int price = prices[level-1];
				priceLabel.Text = price.ToString();
			}
			
			if(itemIcon != null)
			{
				if(type == 0)
					itemIcon.spriteId = itemIcon.GetSpriteIdByName("btArmIcon"+(level+1));
				else if(type == 1)
					itemIcon.spriteId = itemIcon.GetSpriteIdByName("btTankIcon"+(level+1));
			}
		}
	}
	
	public void TapPopUpNextButton()
	{
		if( popup != null )
		{
			// The popup is hidden and cleared before acting, so any popup that CheckUpgrade opens
			// can be stored in popup afresh.
			popup.Hide(true);
			int no = popup.No;
			popup = null;
			
			if( no == 0 )
			{
				CheckUpgrade();
			}
			else
			{
				UIController.Instance.CallMenu( "JewelMenuPanel", 0, true, false, true );
			}
		}
	}
	
	public void TapPopUpBackButton()
	{
		if( popup != null )
		{
			popup.Hide(true);
			popup = null;
		}
	}
	
	/// <summary>
	/// Closing behaves the same as the back button.
	/// </summary>
	public void TapPopUpCloseButton()
	{
		TapPopUpBackButton();
	}
}

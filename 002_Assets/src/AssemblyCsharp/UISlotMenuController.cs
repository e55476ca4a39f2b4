/*
 * Builds and runs the slot-upgrade purchase panel, with the same confirm, buy and jewel-shop flow
 * as the elevator panel. Init prices the next upgrade from the slot level and wires the shared
 * menu to CheckBuySlot. For non-Japanese languages it hides the extra objects, and outside
 * dimension 0 it appends the dimension suffix to the title label. BuySlot deducts the jewels and
 * calls UpgradeSlot, with no further controller call.
 */
using UnityEngine;

public class UISlotMenuController : UISubController {
	public UIEntransMenu menu;
	public AudioClip seButton;
	public AudioClip seUpgrade;
	public GameObject[] miscsObject;
	
	public int[] prices = {25,100};
	private ApplicationData myAppData;
	
	public override void Init()
	{
		if (myAppData == null) {
			myAppData = ApplicationDataManager.AppData;
		}
		
		int price = 0;
		string spriteName = string.Empty;
		bool isHidden = myAppData.IsSlotMaxLevel();
		
		if (!isHidden)
		{
			// At SlotLevel 1 this reads prices[0] = 25 and shows sprite "slotline1". Unlike the
			// elevator panel, the sprite uses the current level, not level + 1.
			price = prices[myAppData.SlotLevel-1];
			spriteName = string.Format("slotline{0:D}", myAppData.SlotLevel);
		}
		
		menu.SetupButton( this, "CheckBuySlot" );
		menu.Setup(price, spriteName, isHidden);
		
		// The extra objects stay active only when the language is Japanese.
		if (!LibraryManager.IsJapaneseLanguage())
		{
			foreach (GameObject misc in miscsObject)
			{
				if (misc != null) misc.active = false;
			}
		}
		
		// labels comes from the base class, and index 7 must exist. The suffix is appended to the
		// label's current text rather than rebuilt from a language key.
		if (labels != null) {
			if ((MoveTowerDimension.Instance.CurrentDimension) > 0) {
				string dimText = labels[7].Text;
				dimText += string.Format(LanguageLibrary.GetText("DimNumDispTitle"), (MoveTowerDimension.Instance.CurrentDimension + 1).ToString());
				labels[7].Text = dimText;
			}
		}
	}
	
	public void CheckBuySlot()
	{
		BriterenSoundManager.playSe(seButton, 1f, 1f, false, 1);
		
		int index = myAppData.SlotLevel-1;
		if (index >= prices.Length) return;
		
		int price = prices[index];
		
		PopUpData data = PopUpLibrary.GetData("UseJewel");
		if (data == null) {
			return;
		}
		string title = LanguageLibrary.GetText(data.Title);
		string msg = string.Format(LanguageLibrary.GetText(data.Text), price);
		
		popup.Setup(title, msg, data.Icon, this, true, 0, false);
		// No = 0 tells TapPopUpNextButton that this is the purchase confirmation.
		popup.No = 0;
		popup.Hide(false);
	}
	
	private void BuySlot()
	{
		int index = myAppData.SlotLevel-1;
		if (index >= prices.Length) return;
		
		int price = prices[index];
		
		if (myAppData.IsSubJewel(price)) {
			// The second argument is 20 here, where the elevator panel passes 10.
			myAppData.AddJewel(-price, 20, true, true);
			
			myAppData.UpgradeSlot();
			
			UIController.Instance.EndMenu(-1, true);
			
			BriterenSoundManager.playSe(seUpgrade, 1f, 1f, false, 1);
		} else {
			popup = UIController.InsufficientJewel(2, this);
		}
	}
	
	protected override void TapPopUpNextButton()
	{
		popup.Hide(true);
		
		if (popup.No == 0) {
			BuySlot();
		} else {
			UIController.Instance.CallMenu("JewelMenuPanel", 0, true, false, true, null);
		}
	}
	
	private void AutoPlayMenu()
	{
		UIController.Instance.CallMenu("AutoPlayTicketMenuPanel", 0, true, false, true, null);
	}
}

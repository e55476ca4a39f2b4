/*
 * Builds and runs the elevator-upgrade purchase panel from the saved application data. Init titles
 * the panel, takes the next upgrade's price and icon from the current elevator level, and points
 * the shared menu's buy button at CheckBuyElv. CheckBuyElv opens a jewel-use confirmation tagged
 * No = 0. Confirming it runs BuyElv, which spends the jewels and upgrades the elevator, or else
 * opens an insufficient-jewel popup. Confirming a popup with any other No opens the jewel shop.
 */
using UnityEngine;

public class UIElvMenuController : UISubController {
	public UIEntransMenu menu;
	public AudioClip seButton;
	public AudioClip seUpgrade;
	public SpriteText panelTitle;
	
	public int[] prices = {25,100,200};
	private ApplicationData myAppData;
	
	public override void Init()
	{
		if (panelTitle != null)
		{
			string dimText = LanguageLibrary.GetText("MmElevator");
			// Dimension 0 gets no suffix, and the suffix is 1-based, so dimension index 1 shows as
			// "2".
			if ((MoveTowerDimension.Instance.CurrentDimension) > 0) {
				dimText += string.Format(LanguageLibrary.GetText("DimNumDispTitle"), (MoveTowerDimension.Instance.CurrentDimension + 1).ToString());
			}
			panelTitle.Text = dimText;
		}
		
		if (myAppData == null) {
			myAppData = ApplicationDataManager.AppData;
		}
		
		int price = 0;
		string spriteName = string.Empty;
		bool isHidden = myAppData.IsElvMaxLevel();
		
		if (!isHidden)
		{
			// ElvLevel is 1-based and names the current level: at level 1 this reads prices[0] =
			// 25 and shows sprite "elv2", the next level's icon.
			price = prices[myAppData.ElvLevel-1];
			spriteName = string.Format("elv{0:D}", myAppData.ElvLevel+1);
		}
		
		// The method is found by name, so renaming CheckBuyElv breaks the button.
		menu.SetupButton( this, "CheckBuyElv" );
		menu.Setup(price, spriteName, isHidden);
	}
	
	public void CheckBuyElv()
	{
		BriterenSoundManager.playSe(seButton, 1f, 1f, false, 1);
		
		int index = myAppData.ElvLevel-1;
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
	
	private void BuyElv()
	{
		int index = myAppData.ElvLevel-1;
		if (index >= prices.Length) return;
		
		int price = prices[index];
		
		if (myAppData.IsSubJewel(price)) {
			// Jewels are deducted only after IsSubJewel confirms that enough are held.
			myAppData.AddJewel(-price, 10, true, true);
			
			myAppData.UpgradeElv();
			// This runs after UpgradeElv, so the elevator gets the new level.
			ElevatorController.Instance.UpgradeElevator(myAppData.ElvLevel);
			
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
			BuyElv();
		} else {
			UIController.Instance.CallMenu("JewelMenuPanel", 0, true, false, true, null);
		}
	}
}

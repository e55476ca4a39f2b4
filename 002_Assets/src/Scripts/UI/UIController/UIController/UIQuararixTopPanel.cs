/*
 * Event top panel that wires its buttons by method name to open the two outfit panels or the
 * battle info panel for the easy or hard hunt, and shows the event end date. Both hunt handlers
 * first check the battle lock and show a lock popup instead while battles are locked.
 */
using UnityEngine;

public class UIQuararixTopPanel : UISubController
{
	#region Resource
	public SpriteText IntervalTxt;
	
	public UIButton OutfitPanelButton;
	public UIButton OutfitPanelButton2;	
	
	public UISpriteGroupButton DFEasyMode;
	public UISpriteGroupButton DFHardMode;
	
	public AudioClip seBuild;

	#endregion
	
	/// <summary>
	/// Each control is optional; a null one is left unwired.
	/// </summary>
	public override void Init(){
		if (OutfitPanelButton != null)
		{
			OutfitPanelButton.scriptWithMethodToInvoke = this;
			OutfitPanelButton.methodToInvoke = "OpenOutfitPanel";
		}
		if (OutfitPanelButton2 != null)
		{
			OutfitPanelButton2.scriptWithMethodToInvoke = this;
			OutfitPanelButton2.methodToInvoke= "OpenOutfitPanel2";
		}
		
		if(DFEasyMode!=null){
			DFEasyMode.button.scriptWithMethodToInvoke = this;
			DFEasyMode.button.methodToInvoke= "HuntEasyMode";
		}
		if(DFHardMode!=null){
			DFHardMode.button.scriptWithMethodToInvoke = this;
			DFHardMode.button.methodToInvoke= "HuntHardMode";
		}
		
		if(IntervalTxt!=null){
			string startText = string.Empty;

			// Japanese treats the localized label as a format string and fills in the date in
			// year/month/day order; other languages append a month/day/year date after the label.
			if (LibraryManager.IsJapaneseLanguage())
			{
				string dateFormat = "yyyy/M/d";
				startText = string.Format(LanguageLibrary.GetText("OpenForLable"),QuararixManager.Instance.eventEndTime.ToString(dateFormat));
			}
			else
			{
				string dateFormat = "M/d/yyyy";
				startText = LanguageLibrary.GetText("OpenForLable") + QuararixManager.Instance.eventEndTime.ToString(dateFormat);
			}
			
			IntervalTxt.Text = startText;
		}
	}
	
	private void OpenOutfitPanel()
	{
		UIController.Instance.CallMenu("QuararixOutfitPanel" ,0, true , false, true , null );
	}

	private void OpenOutfitPanel2()
	{
		UIController.Instance.CallMenu("QuararixOutfitPanel2" ,0, true , false, true , null );
	}

	/// <summary>
	/// 簡単モードにいく場合の処理
	/// </summary>
	private void HuntEasyMode(){
		if(UIController.Instance.IsLockBattle){
			UIController.Instance.CallPopUp("LockBattleLabel",this,false,0,true);
			return;
		}
		
		// Easy mode passes huntingId1 as the menu argument; HuntHardMode does the same with
		// huntingId2.
		UIController.Instance.CallMenu("BattleInfoPanel" ,QuararixManager.Instance.huntingId1, true , false, true , null );
	}
	
	/// <summary>
	/// ハードモードに行く場合の処理
	/// </summary>
	private void HuntHardMode(){
		if(UIController.Instance.IsLockBattle){
			UIController.Instance.CallPopUp("LockBattleLabel",this,false,0,true);
			return;
		}
		UIController.Instance.CallMenu("BattleInfoPanel" ,QuararixManager.Instance.huntingId2, true , false, true , null );
	}
	
	public override void Close(){
	}
	
	public override void End(){
	}
}

/*
 * Handles the strip below the tower. Start registers the first instance, sizes the button to the
 * sprite mesh, enables it and wires taps to CallBridePopup. A tap opens a bribe confirmation, or a
 * refusal when CopWarningLevel doesn't allow one, but only in normal mode with no menu or tutorial
 * active and at least one monster present. Confirming spends 5 jewels and updates the warning
 * level, or swaps in an insufficient-jewel popup whose next button opens the jewel menu.
 */
using UnityEngine;

using UI;

public class UnderSpacer : MonoBehaviour
{
	public tk2dSprite sprite;
	public UIButton button;
    public CopWarningLevel warnLevel;
	
	private UIPopUpMenu mPopup;

    public static UnderSpacer Instance = null;
	
	/////////////////////////////////////////////////////////////
	// MonoBehaviour methods
	/////////////////////////////////////////////////////////////
	private void Start()
	{
        if (Instance == null)
        {
            Instance = this;
        }

		// サイズを自動取得
		float tWidth = 1.333333f;
		float tHeight = 0.1625f;
		if( sprite != null )
		{
			sprite.GetMeshSize( ref tWidth, ref tHeight );
		}
		
		// ボタンのサイズを自動取得
		if( button != null )
		{
			button.Setup( tWidth, tHeight );
		}
		
		EnableButton();
		// Wired after EnableButton; without this the tap would not reach CallBridePopup.
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "CallBridePopup";
	}
	
	public void EnableButton()
	{
		if( button != null )
		{
			button.controlIsEnabled = true;
		}
	}
	
	public void DisableButton()
	{
		if( button != null )
		{
			button.controlIsEnabled = false;
            
			button.Hide( false );
		}
	}
	
	// 買収ポップアップ
	private void CallBridePopup()
	{
		if( UIController.IsOpenMenu == true )
		{
			return;
		}
		if( ApplicationDataManager.AppData.IsNormalMode() == false )
		{
			return;
		}
		
		//チュートリアル中は押せない
		if( RaidManager.IsInstantiated == true && RaidManager.Instance.IsTutorial () == true ) {
			return;
		} else if (TutorialManager.Instance.IsTutorial) {
			return;
		}
		//沸いていない時は押せない
		if (MonsterManager.gameObjectList.Count < 1) {
			return;	
		}
		
		// mPopup is null only while no popup from this class is open, so a second tap can't stack
		// another popup.
		if (mPopup == null) {
	        if (CopWarningLevel.Instance.IsBridable()) {
				// Shown in the popup text, while TapPopUpNextButton checks and charges its own
				// literal 5, so the two must be kept equal.
				int requestJewelNum = 5; // 必要ジュエル数
		        // 実行したら確認ダイアログを表示
		        PopUpData tData = PopUpLibrary.GetData("Bribe");
		        if (tData != null) {
		            string title = LanguageLibrary.GetText(tData.Title);
		            string text = string.Format(LanguageLibrary.GetText(tData.Text), requestJewelNum);
		            mPopup = UIController.Instance.CallPopUp(title, text, tData.Icon, this, true, (int)ePopUpName.Bribe, true);    // isTapCloseNext
		        }
	        } else {
	            string text = LanguageLibrary.GetText("NotAbleToGraftMsg");   // 買収出来ない
	            mPopup = UIController.Instance.CallPopUp(string.Empty, text, null, this, false, (int)ePopUpName.Bribe, true);
	        }
		}
        
	}
	
	/////////////////////////////////////////////////////////////
	// Menu Methods
	/////////////////////////////////////////////////////////////
	private void TapPopUpNextButton()
	{
		if (mPopup != null) {
	        mPopup.Hide(true);
			switch( mPopup.No )
			{
				case (int)ePopUpName.MoveJewelPanel:
	        		UIController.Instance.CallMenu("JewelMenuPanel", 0, false, false);
					mPopup = null;
					break;
	        	case (int)ePopUpName.Bribe:
	            	ApplicationData appData = ApplicationDataManager.AppData;
					// ジュエルが足りていれば
					if( appData.IsSubJewel( 5 ) == true )
					{
						int addValue = 5;
                		appData.AddJewel(-addValue, (int)PaymentHistory.EReason.eBribe, true, true );
                		CopWarningLevel.Instance.Bride();
                		warnLevel.UpdateTrigger();
		                mPopup = null;
					} else {
                        // Replaces mPopup with the insufficient-jewel popup; its number,
                        // MoveJewelPanel, makes the next tap open the jewel menu.
                        mPopup = UIController.InsufficientJewel( (int)ePopUpName.MoveJewelPanel, this );
					}
					break;
			}
		}
	}
	
	private void TapPopUpBackButton()
	{
		if (mPopup != null) {
	        mPopup.Hide(true);
	        // Cleared so the next tap on the strip can open a new popup.
	        mPopup = null;
		}
	}
	
	private void TapPopUpCloseButton()
	{
        TapPopUpBackButton();
	}
}

/*
 * Opens the menu panel named by callPanel when its button is tapped. With no panel set, it shows
 * an OpenURL popup and acts as that popup's listener. Awake caches the Button, Label and icon
 * children, Start points the button at TapButton, and InitSetting fills the label from the
 * language table using labelKey. Some panels are gated: the jewel menu on low-spec models, the
 * clerk menu while the tower cannot change dimension, and the friend menu while auto delivery is
 * working.
 */
using UnityEngine;

public class UIMenuButton : MonoBehaviour, IPopUpListener
{
	public string labelKey = string.Empty;
	public string callPanel = string.Empty;
	private UIButton button = null;
	private SpriteText label = null;
	private tk2dSprite icon = null;
	private Transform myTransform = null;
	private UIPopUpMenu popup = null;

	private void Awake()
	{
		this.myTransform = transform;
		if( this.button == null ) {
			this.button = myTransform.Find("Button").GetComponent<UIButton>();
		}
		if( this.label == null ) {
			this.label = myTransform.Find("Label").GetComponent<SpriteText>();
		}
		if( this.icon == null ) {
			// Looks for a child named Icon first and falls back to Icon1.
			Transform icon1 = myTransform.Find("Icon");
			if( icon1 != null ) {
				this.icon = icon1.GetComponent<tk2dSprite>();
			} else {
				this.icon = myTransform.Find("Icon1").GetComponent<tk2dSprite>();
			}
		}
	}

	private void Start()
	{
		if( this.button != null ) {
			this.button.scriptWithMethodToInvoke = this;
			this.button.methodToInvoke = "TapButton";
		}
	}

	public void InitSetting()
	{
		if( this.label != null ) {
			this.label.Text = LanguageLibrary.GetText(this.labelKey);
		}
	}

	private void TapButton()
	{
		if( string.IsNullOrEmpty(this.callPanel) ) {
			this.popup = UIController.Instance.CallPopUp("OpenURL", this, true);
		} else {
			if( this.callPanel == "JewelMenuPanel" ) {
				if( CrazyTower.IsLowSpecModel() ) {
					UIController.InvalidPurchase();
					return;
				}
			}

			if( this.callPanel == "ClerkMenuPanel" ) {
				// While the tower is not movable, the clerk menu is replaced by the WaitTowerLoad
				// popup, whose text key has "2" appended. If that popup data is missing, the tap
				// does nothing.
				if( !MoveTowerDimension.Instance.IsDimMovable ) {
					PopUpData data = PopUpLibrary.GetData("WaitTowerLoad");
					if( data != null ) {
						string title = LanguageLibrary.GetText(data.Title);
						string sentence = LanguageLibrary.GetText(data.Text + "2");
						this.popup =
							UIController.Instance.CallPopUp(title, sentence, data.Icon, this, false);
					}
				} else {
					UIController.Instance.CallMenu(this.callPanel);
				}
			} else if( this.callPanel == "FriendMenuPanel" &&
			           // 配荷中
			           UIAutoDeliveryButton.Instance.IsWorking ) {
				// NOP
			} else {
				UIController.Instance.CallMenu(this.callPanel);
			}
		}
	}

	/// <summary>
	/// The popup callbacks hide the popup stored by TapButton, so they rely on TapButton having
	/// opened one. The next button also opens a fixed external URL.
	/// </summary>
	public void TapPopUpNextButton()
	{
		this.popup.Hide(true);
		Application.OpenURL("http://203.0.113.10/tower/help.html");
	}
	
	public void TapPopUpBackButton()
	{
		this.popup.Hide(true);
	}
	
	public void TapPopUpCloseButton()
	{
		this.popup.Hide(true);
	}
}

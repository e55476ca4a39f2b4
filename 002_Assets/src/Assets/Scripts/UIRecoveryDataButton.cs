/*
 * Holds one recovery-data button's number, button, label and sound, and hides its popup when a
 * Next, Back or Close tap arrives.
 */
using UnityEngine;

public class UIRecoveryDataButton : MonoBehaviour
{
	public int no;
	public UIButton button;
	public SpriteText Label;
	
	public AudioClip seButton;
	private UIPopUpMenu popup;
	
	public void Setup(TradeRate _rate)
	{
	}
	
	// ポップアップNEXTボタン
	public void TapPopUpNextButton()
	{
		// ポップアップMENUの非表示
	    popup.Hide(true);
	}
	
	// ポップアップBackボタン
	public void TapPopUpBackButton()
	{
		// ポップアップMENUの非表示
		popup.Hide(true);
	}

	// ポップアップCloseボタン
	public void TapPopUpCloseButton()
	{
		// ポップアップMENUの非表示
		popup.Hide(true);
	}
}

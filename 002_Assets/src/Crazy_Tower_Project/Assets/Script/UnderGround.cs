/*
 * Sets up the ground-floor object. Start sizes its button to the sprite mesh and hides it, and
 * shows an extra sign button only when the language is Japanese, wiring it to GoToStrategy.
 * EnableButton hides the button while enabling it and DisableButton shows it while disabling it.
 * GoToStrategy opens a popup whose next button opens an external web page.
 */
using UnityEngine;
using UI;
using Util;
public class UnderGround : MonoBehaviour
{
	public tk2dSprite sprite;
	public UIButton button;
	
	public UISpriteGroupButton famitsuBtn;
	public tk2dSprite famitsuSprite;
	
	private Transform myTransform;
	
	/////////////////////////////////////////////////////////////
	// MonoBehaviour methods
	/////////////////////////////////////////////////////////////
	private void Awake()
	{
		myTransform = transform;
	}
	
	private void Start()
	{
		// サイズを自動取得
		float tWidth = 1.341667f;
		float tHeight = 1.3f;
		if( sprite != null )
		{
			sprite.GetMeshSize( ref tWidth, ref tHeight );
		}
		
		// ボタンのサイズを自動取得
		if( button != null )
		{
			button.Setup( tWidth, tHeight );
			button.Hide( true );
		}
		
		if(famitsuBtn != null && famitsuSprite != null) {
			if(LibraryManager.IsJapaneseLanguage() == true) {
				famitsuSprite.Hide(false);
				famitsuBtn.button.Hide(false);
				famitsuBtn.button.scriptWithMethodToInvoke = this;
				famitsuBtn.button.methodToInvoke = "GoToStrategy";
			} else {
				famitsuSprite.Hide(true);
				famitsuBtn.button.Hide(true);
			}
		}
	}
	
	// 座標
	public float PosY {
		get {
			return myTransform.position.y;
		}
	}
	
	// 座標
	public void SetPosition(Vector3 pos)
	{
		myTransform.position = pos;
	}
	
	//押下できる状態にする
	public void EnableButton()
	{
		if( button != null )
		{			
			button.controlIsEnabled = true;
			button.Hide(true);
		}
	}
	
	//押下できない状態にする
	public void DisableButton()
	{
		if( button != null )
		{
			button.controlIsEnabled = false;
			button.Hide(false);
		}
	}
	#region 攻略サイトへ行くポップアップ
	// 攻略サイトへ行くポップアップ
	public void GoToStrategy() {
		string mes = LanguageLibrary.GetText("OffSiteMsg");
		popup = UIController.Instance.CallPopUp(string.Empty, mes, string.Empty, this, true, 0, true);
	}
	/// <summary>
	/// Set by GoToStrategy; the three tap callbacks act on it, so they expect that popup to be
	/// open.
	/// </summary>
	UIPopUpMenu popup;
	void TapPopUpCloseButton() {
		TapPopUpBackButton();
	}
	void TapPopUpBackButton() {
		popup.Call ();
	}
	/// <summary>
	/// Only this button goes on to the web page; back and close do nothing but popup.Call.
	/// </summary>
	void TapPopUpNextButton() {
		popup.Call ();
		Application.OpenURL("http://app.famitsu.com/20130329_146733/");
	}
	#endregion
}

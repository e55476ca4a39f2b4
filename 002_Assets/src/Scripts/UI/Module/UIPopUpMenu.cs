/*
 * Shows a popup with a title, message, icon, YES/NO or OK buttons and a close button, and passes
 * taps on to a parent script by method name. Entries are queued as PopUpMenuData: Add appends,
 * PushFront prepends, and Call shows the head and removes it, or hides the popup once the queue is
 * empty. While the popup is shown, Update keeps scrolling locked. Hide turns the scroll camera off
 * on show and back on on hide, fires onPopupHidden, then deletes the message text once the window
 * animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the contents of one popup; Setting copies each argument into its field.
/// </summary>
public class PopUpMenuData {
	public string title;
	public string mes;
	public string iconPath;
	public MonoBehaviour script;
	public bool isNextButton;
	public int no;

	public void Setting( string i_title, string i_mes, string i_iconPath, MonoBehaviour i_script, bool i_isNextButton, int i_no ) {
		title = i_title;
		mes = i_mes;
		iconPath = i_iconPath;
		script = i_script;
		isNextButton = i_isNextButton;
		no = i_no;
	}
}

public class UIPopUpMenu : MonoBehaviour
{
	// ボタン
	public UISpriteGroupButton nextButton;
	public SpriteText nextLabel;

	public UISpriteGroupButton backButton;
	public SpriteText backLabel;

	public UISpriteGroupButton xButton;

	public SpriteText titleLabel;

	public SpriteText messageLabel;

	// 表示スプライト
	public tk2dSprite icon;
	public UIWindow window;
	public UIButton background;
	public UILoadingIndicator indicator;

    // ポップアップ番号
    private int no = 0;

    // SE
    public AudioClip seDecide;
    public AudioClip seCancel;

    // ダイアログの非表示時専用デリゲート
    public System.Action onPopupHidden;

    // それぞれのゲーム間で決まっているダイアログの初期位置
    private Vector3 initBackButtonPosition;

	// カメラによる操作ロック解除用
	private bool isListCamera;

	// 親スクリプト
	private MonoBehaviour script;

    // データ
    private bool isHidden = true;
	public PopUpMenuData nowData = new PopUpMenuData();
	/// <summary>
	/// Index 0 is the next entry Call will show.
	/// </summary>
	private ArrayList list = new ArrayList(); // PopUpMenuData

	private Transform myTransform;

	// ダイアログ表示位置
	private Vector3 inPosition = new Vector3(20.0f, 0, 2.0f);
	private Vector3 outPosition = new Vector3(-20.0f, 0, 0);

	// プロパティ

	public int No {
		get { return no; }
		set { no = value; }
	}

    public bool IsHidden {
        get { return isHidden; }
    }

	public Vector3 InPosition {
		set { inPosition = value; }
	}

	void Awake() {
		myTransform = transform;
		// ダイアログ時の初期位置をメンバ変数に取得しておく
		if ((backButton != null)) {
			// The next button's starting local position is the anchor SetupButon uses for YES, and
			// for OK with x set to 0.
			initBackButtonPosition = nextButton.transform.localPosition;
		}
	}

    void Update()
    {
        // Scrolling is locked again on every frame while the popup is shown, in case something
        // else unlocked it.
        if (isHidden == false
            && InputManipulation.IsLockScroll == false)
        {
            // ポップアップ表示時にスクロールをロックする
            InputManipulation.LockScroll();
        }
    }

	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(string title, string mes, string iconPath, MonoBehaviour src, bool isNextButton = false, int no = 0, bool isWaitingOnly = false) {
		if ( indicator != null ) {
			indicator.Stop();
		}

		// データのストック
		nowData.Setting( title, mes, iconPath, src, isNextButton, no );

		// タイトルテキストの更新
		if (titleLabel != null) {
			// Each field, whether title, message or icon, is hidden when its string is null or
			// empty.
			if ( string.IsNullOrEmpty( title ) == false) {
				titleLabel.Text = title;
				titleLabel.Hide(false);
			} else {
				titleLabel.Hide(true);
			}
		}

        // メッセージテキストの更新
		if (messageLabel != null) {
			if ( string.IsNullOrEmpty( mes ) == false) {
                messageLabel.Text = mes;
                messageLabel.Hide(false);
            } else {
                messageLabel.Hide(true);
            }
        }        

        // スプライトの更新
		if (icon != null) {
			if ( string.IsNullOrEmpty( iconPath ) == false) {
                icon.spriteId = icon.GetSpriteIdByName(iconPath);
                icon.Hide(false);
            }else {
                icon.Hide(true);
            }
        }

		// 情報の更新
		script = src;

		// ボタンの更新
		if (isWaitingOnly == false) {
			SetupButon(!isNextButton, isWaitingOnly);
		} else {
			SetupButon(false, isWaitingOnly);
		}
	}

	/// <summary>
	/// リストの最後尾に追加
	/// </summary>
	public void Add(string title, string mes, string iconPath, MonoBehaviour src, bool isNextButton, int no) {
		// データのストック
		PopUpMenuData data = new PopUpMenuData();
		data.Setting( title, mes, iconPath, src, isNextButton, no );

		// リストの最後尾に追加
		list.Add( data );
	}

	/// <summary>
	/// リストの先頭に追加
	/// </summary>
	public void PushFront(string title, string mes, string iconPath, MonoBehaviour src, bool isNextButton, int no) {
		// データのストック
		PopUpMenuData data = new PopUpMenuData();
		data.Setting( title, mes, iconPath, src, isNextButton, no );

		// リストの先頭に追加
		ArrayList tmpList = new ArrayList(list);
		list.Clear();
		list.Add( data );
		foreach ( PopUpMenuData elm in tmpList ) {
			list.Add( elm );
		}
		tmpList.Clear();
		tmpList = null;
	}

	/// <summary>
	/// isHidden here means the back button is hidden. In that mode the next button becomes OK and
	/// is routed to the back handler.
	/// </summary>
	public void SetupButon(bool isHidden, bool isWaitingOnly = false) {
		if (isWaitingOnly == false) {
			if ((nextButton != null)) {
				nextButton.button.scriptWithMethodToInvoke = this;
				nextButton.Hide(false);
				if (isHidden == true) {
					nextButton.button.methodToInvoke = "TapPopUpBackButton";
					Vector3 pos = initBackButtonPosition;
					pos.x = 0.0f;
					nextButton.transform.localPosition = pos;



					nextLabel.Text = LanguageLibrary.GetText("OK");
				} else {
					nextButton.button.methodToInvoke = "TapPopUpNextButton";
					nextButton.transform.localPosition = initBackButtonPosition;


					nextLabel.Text = LanguageLibrary.GetText("YES");
				}
			}

			if ((backButton != null)) {
				backButton.Hide(false);
				backButton.button.scriptWithMethodToInvoke = this;
				backButton.button.methodToInvoke = "TapPopUpBackButton";
				backLabel.Text = LanguageLibrary.GetText("NO");
				// The back button is first shown and wired, then hidden or left visible according
				// to isHidden.
				backButton.Hide(isHidden);
			}

			if (xButton != null) {
				xButton.Hide(false);
				xButton.button.scriptWithMethodToInvoke = this;
				xButton.button.methodToInvoke = "TapPopUpCloseButton";
			}
		} else {
			if ((nextButton != null)) {
				nextButton.Hide(true);
			}
			if ((backButton != null)) {
				backButton.Hide(true);
			}
			if (xButton != null) {
				xButton.Hide(true);
			}
            if (indicator != null)
            {
				indicator.Play();
            }
		}
	}

	/// <summary>
	/// ボタンテキストの設定
	/// </summary>
	public void SetupButtonText(string next, string back) {
		if (nextLabel != null) {
			nextLabel.Text = next;
		}
		if (backLabel != null) {
			backLabel.Text = back;
		}
	}

	/// <summary>
	/// ポップアップ表示非表示
	/// </summary>
	public void Hide(bool isHidden = true) {
        // カメラが有効になっていたら一旦無効にする
        Camera scrollCamera = null;

		if ( UIController.Instance != null ) {
			scrollCamera = UIController.Instance.UIScrollViewCamera;
		}

		// isListCamera marks that this popup turned the camera off, so hiding re-enables only a
		// camera it disabled itself.
		if (isHidden) {
			// カメラが無効になっていたら有効にする
			if (isListCamera && scrollCamera != null ) {
				scrollCamera.enabled = true;
			}
			isListCamera = false;

			// ポップアップ非表示時にスクロールロック解除
			InputManipulation.UnLockScroll();

            if (onPopupHidden != null)
                onPopupHidden();
		}
		else {
			if ( scrollCamera != null && scrollCamera.enabled == true ) {
				scrollCamera.enabled = false;
				isListCamera = true;
			}
		}

		this.isHidden = isHidden;

		if (window != null)
		{
			window.inPosition = inPosition;
			window.outPosition = outPosition;

			Vector3 pos = background.transform.localPosition;
			pos.y = 0;
			background.transform.localPosition = pos;

			window.StartProduction(this.isHidden, myTransform);
		}
		if(isHidden == true)
		{
			// The message text is cleared only after the hide animation, through DeleteMesh.
			StartCoroutine(DeleteMesh());
		}
	}
	public void HideButton(bool isHidden)
	{
		if ((nextButton != null))
		{
			nextButton.Hide(isHidden);
		}
		if ((backButton != null))
		{
			backButton.Hide(isHidden);
		}
		if (xButton != null)
		{
			xButton.Hide(isHidden);
		}
	}
	public void HideNextButton(bool isHidden)
	{
		if ((nextButton != null))
		{
			nextButton.Hide(isHidden);
		}
	}

	/// <summary>
	/// type 0 means next, 1 means back, and any other value means the close button. An unassigned
	/// button counts as hidden.
	/// </summary>
	public bool IsHiddenButton(int type)
	{
		if (type == 0)
		{
			if ((nextButton != null))
			{
				return nextButton.IsHidden();
			}
		}
		else if (type == 1)
		{
			if ((backButton != null))
			{
				return backButton.IsHidden();
			}
		}
		else
		{
			if (xButton != null)
			{
				return xButton.IsHidden();
			}
		}

		return true;
	}

    /// <summary>
    /// TextMesh破棄
    /// </summary>
    private IEnumerator DeleteMesh()
    {
		if(window != null)
		{
			// The coroutine polls every 0.5 seconds until the window's animation stops. It then
			// checks isHidden again, because the popup may have been shown again in the meantime.
			while(window.IsPlay || window.IsPlayCoroutine)
			{
	            yield return new WaitForSeconds(0.5f);
			}
		}
        if (isHidden)
        {
            messageLabel.Text = string.Empty;
            messageLabel.Delete();
        }
		yield return null;
    }
	
    private void TapPopUpNextButton() {
        BriterenSoundManager.playSe(seDecide);

		if (script != null) {
			script.Invoke("TapPopUpNextButton", 0.0f);	// 親スクリプトのポップアップ用のメソッドを呼ぶ
		}
    }

	private void TapPopUpBackButton() {

		// The decide sound plays when the back button is hidden, as in OK mode, and the cancel
		// sound otherwise.
		if (backButton.IsHidden()) {
			BriterenSoundManager.playSe(seDecide);
		} else {
			BriterenSoundManager.playSe(seCancel);
		}

		if (script != null) {
			script.Invoke("TapPopUpBackButton", 0.0f);	// 親スクリプトのポップアップ用のメソッドを呼ぶ
		}
	}

	private void TapPopUpCloseButton() {
		BriterenSoundManager.playSe(seCancel);

		if (script != null) {
			script.Invoke("TapPopUpCloseButton", 0.0f);	// 親スクリプトのポップアップ用のメソッドを呼ぶ
		}
	}

	/// <summary>
	/// 外から強制的にバツボタンをおした時と同じ処理を行う
	/// </summary>
	public void PressedCloseButton()
	{
		TapPopUpCloseButton();
	}

	/// <summary>
	/// リストの先頭のデータを表示する
	/// </summary>
	public bool Call() {

		if (list.Count > 0) {
			PopUpMenuData data = (PopUpMenuData)list[0];

			Setup(data.title, data.mes, data.iconPath, data.script, data.isNextButton, data.no, false);
			// Setup keeps no only inside nowData, so Call copies it into the No field as well.
			no = data.no;

			Hide(false);

			list.RemoveAt(0);

			return true;
		} else {

			// When the queue is empty, Call hides the popup and returns false, which callers can
			// use to stop draining it.
			list.Clear();

			Hide(true);

			return false;
		}
	}

	public void ShowIndicator()
	{
		if ( indicator != null ) {
			indicator.Play();
		}
	}

	public void HideIndicator()
	{
		if ( indicator != null ) {
			indicator.Stop();
		}
	}
}

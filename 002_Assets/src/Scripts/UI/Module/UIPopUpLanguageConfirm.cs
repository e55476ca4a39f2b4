/*
 * Shows a confirmation popup whose message is a sprite chosen by name, with next and back buttons.
 * Setup stores the parent script and routes both buttons to this component by method name. Each
 * handler plays a sound, then calls the method of the same name on the parent through Invoke.
 */
using UnityEngine;

public class UIPopUpLanguageConfirm : MonoBehaviour
{
	// ボタン
	public UISpriteGroupButton nextButton;
	public SpriteText nextLabel;

	public UISpriteGroupButton backButton;
	public SpriteText backLabel;

	// 表示スプライト
	public tk2dSprite messageSprite;
	public UIWindow window;
	public UIButton background;

	// ポップアップ番号
	private int no = 0;

	// SE
	public AudioClip seDecide;
	public AudioClip seCancel;

	// 親スクリプト
	private MonoBehaviour script;

	// プロパティ

	public int No {
		get { return no; }
		set { no = value; }
	}

	public void Setup(MonoBehaviour src, string spriteName, int no = 0) {
		script = src;
		No = no;

		// スプライトの更新
		if (messageSprite != null) {
			messageSprite.spriteId = messageSprite.GetSpriteIdByName(spriteName);
		}

		SetupButon();
	}

	public void SetupButon() {
		if ((nextButton != null)) {
			nextButton.button.scriptWithMethodToInvoke = this;
			nextButton.button.methodToInvoke = "TapPopUpNextButton";
		}
		if ((backButton != null)) {
			backButton.button.scriptWithMethodToInvoke = this;
			backButton.button.methodToInvoke = "TapPopUpBackButton";
		}
	}

	private void TapPopUpNextButton() {
		BriterenSoundManager.playSe(seDecide);

		if (script != null) {
			script.Invoke("TapPopUpNextButton", 0.0f);	// 親スクリプトのポップアップ用のメソッドを呼ぶ
		}
	}

	private void TapPopUpBackButton() {

		// The decide sound plays when the back button is hidden and the cancel sound when it is
		// visible.
		if (backButton.IsHidden()) {
			BriterenSoundManager.playSe(seDecide);
		} else {
			BriterenSoundManager.playSe(seCancel);
		}

		if (script != null) {
			script.Invoke("TapPopUpBackButton", 0.0f);	// 親スクリプトのポップアップ用のメソッドを呼ぶ
		}
	}
}

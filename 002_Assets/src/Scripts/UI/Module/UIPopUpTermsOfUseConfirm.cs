/*
 * Shows a terms-of-use confirmation with a message, an optional terms button, and next and back
 * buttons. Setup shows or hides the message and terms parts depending on whether their strings are
 * empty, stores the parent script, and routes the buttons to this component. Each handler plays a
 * sound and then uses Invoke to call a parent method whose name differs from its own:
 * TapTermsSpecialButton, TapTermsNextButton or TapTermsBackButton.
 */
using UnityEngine;

public class UIPopUpTermsOfUseConfirm : MonoBehaviour
{
	// ボタン
	public UISpriteGroupButton nextButton;
	public SpriteText nextLabel;

	public UISpriteGroupButton backButton;
	public SpriteText backLabel;

	public UISpriteGroupButton termsButton;
	public SpriteText termsLabel;

	public SpriteText messageLabel;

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

	public void Setup(string mes, string mesTerms, MonoBehaviour src, int no = 0) {
		// メッセージテキストの更新
		if (messageLabel != null) {
			if (string.IsNullOrEmpty(mes) == false) {
				messageLabel.Text = mes;
				messageLabel.Hide(false);
			} else {
				messageLabel.Hide(true);
			}
		}

		// Both the terms label and the terms button must be assigned. An empty mesTerms hides both
		// of them.
		if (termsLabel != null && termsButton != null) {
			if (string.IsNullOrEmpty(mesTerms) == false) {
				termsLabel.Text = mesTerms;
				termsLabel.Hide(false);
				termsButton.Hide(false);
			} else {
				termsLabel.Hide(true);
				termsButton.Hide(true);
			}
		}

		script = src;
		No = no;

		SetupButon();
	}

	public void SetupButon() {
		if (termsButton != null) {
			termsButton.button.scriptWithMethodToInvoke = this;
			termsButton.button.methodToInvoke = "TapPopUpSpecialButton";
		}

		if ((nextButton != null)) {
			nextButton.button.scriptWithMethodToInvoke = this;
			nextButton.button.methodToInvoke = "TapPopUpNextButton";
		}
		if ((backButton != null)) {
			backButton.button.scriptWithMethodToInvoke = this;
			backButton.button.methodToInvoke = "TapPopUpBackButton";
		}
	}

	private void TapPopUpSpecialButton() {
		BriterenSoundManager.playSe(seDecide);

		if (script != null) {
			script.Invoke("TapTermsSpecialButton", 0.0f);	// 親スクリプトのポップアップ用のメソッドを呼ぶ
		}
	}

	private void TapPopUpNextButton() {
		BriterenSoundManager.playSe(seDecide);

		if (script != null) {
			script.Invoke("TapTermsNextButton", 0.0f);	// 親スクリプトのポップアップ用のメソッドを呼ぶ
		}
	}

	private void TapPopUpBackButton() {

		// The decide sound plays when the back button is hidden and the cancel sound otherwise.
		if (backButton.IsHidden()) {
			BriterenSoundManager.playSe(seDecide);
		} else {
			BriterenSoundManager.playSe(seCancel);
		}

		if (script != null) {
			script.Invoke("TapTermsBackButton", 0.0f);	// 親スクリプトのポップアップ用のメソッドを呼ぶ
		}
	}
}

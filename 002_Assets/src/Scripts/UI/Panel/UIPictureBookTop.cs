/*
 * Top page of the picture book, whose Init wires the monster and menu buttons and sets localised
 * labels. The monster list opens directly once monster asset bundles are available. Otherwise a
 * patch-confirm popup appears, and confirming it runs LoadAssetBundle, which waits for the
 * download and then opens the list or an error popup. The mPopup field is shared by these steps
 * and the popup handlers, which branch on its No.
 */
using System.Collections;

public class UIPictureBookTop : UISubController
{
	public UISpriteGroupButton monster;

	public UISpriteGroupButton crazymenu;

	private UIPopUpMenu mPopup;

	public SpriteText panelTitle;

	public SpriteText pBookTitle;

	public SpriteText pBookDesc;

	public SpriteText crzMenuTitle;

	public SpriteText crzMenuDesc;

	public override void Init()
	{
		if (monster != null)
		{
			monster.button.scriptWithMethodToInvoke = this;
			monster.button.methodToInvoke = "MonsterButton";
		}
		if (crazymenu != null)
		{
			crazymenu.button.scriptWithMethodToInvoke = this;
			crazymenu.button.methodToInvoke = "CrazyMenuButton";
		}
		if (panelTitle != null)
		{
			panelTitle.Text = LanguageLibrary.GetText("PictureBookLabel");
		}
		if (pBookTitle != null)
		{
			pBookTitle.Text = LanguageLibrary.GetText("PetPictureBookTitle");
		}
		if (pBookDesc != null)
		{
			pBookDesc.Text = LanguageLibrary.GetText("PetPictureBookDesc");
		}
		if (crzMenuTitle != null)
		{
			crzMenuTitle.Text = LanguageLibrary.GetText("ClmTitle");
		}
		if (crzMenuDesc != null)
		{
			crzMenuDesc.Text = LanguageLibrary.GetText("CrazyMenuDesc");
		}
	}

	private void MonsterButton()
	{
		// Ignores taps while a load is running, so that a second load cannot start.
		if (MonsterManager.Instance.IsAssetBundleLoading)
		{
			return;
		}
		// The patch is offered only when the bundle is incomplete and ChashCheck also fails.
		if (!MonsterManager.Instance.IsAssetBundleComplete && !MonsterManager.Instance.ChashCheck())
		{
			CallPopUpMenu(Constants.PatchPopupState.PPS_PATCH_CONFIRM);
		}
		else
		{
			UIController.Instance.CallMenu("PictureBookMonsterListPanel");
		}
	}

	private void CrazyMenuButton()
	{
		UIController.Instance.CallMenu("CmListMenuPanel");
	}

	private IEnumerator LoadAssetBundle()
	{
		if (!UILoadingIndicator.Instance.IsPlaying())
		{
			UILoadingIndicator.Instance.Play();
		}
		StartCoroutine(MonsterManager.Instance.LoadAssetBundle());
		while (MonsterManager.Instance.IsAssetBundleLoading)
		{
			// Polls once per second until MonsterManager clears its loading flag.
			yield return new UnityEngine.WaitForSeconds(1f);
		}
		if (mPopup != null)
		{
			// Restores the buttons that TapPopUpNextButton hid, then hides the confirm popup.
			mPopup.HideButton(false);
			mPopup.Hide(true);
		}
		if (MonsterManager.Instance.IsAssetBundleComplete)
		{
			UIController.Instance.CallMenu("PictureBookMonsterListPanel");
		}
		else
		{
			CallPopUpMenu(Constants.PatchPopupState.PPS_PATCH_ERROR);
		}
		if (UILoadingIndicator.Instance.IsPlaying())
		{
			UILoadingIndicator.Instance.Stop();
		}
	}

	public void TapPopUpNextButton()
	{
		int no = mPopup.No;
		// When No is 100, the buttons are hidden during the download so that it cannot be
		// restarted. Any other number just closes the popup.
		if (no == 100)
		{
			mPopup.HideButton(true);
			StartCoroutine("LoadAssetBundle");
		}
		else
		{
			mPopup.Hide(true);
			mPopup = null;
		}
	}

	public void TapPopUpBackButton()
	{
		if (!(mPopup != null))
		{
			return;
		}
		int no = mPopup.No;
		// Only popups whose No is 100 or 101 are closed here, and others stay open.
		if (no == 100)
		{
			mPopup.Hide(true);
			mPopup = null;
		}
		else
		{
			if (no != 101)
			{
				return;
			}
			mPopup.Hide(true);
			mPopup = null;
		}
	}

	/// <summary>
	/// The state's integer value is passed as the popup number that the handlers read back through
	/// No. The confirm popup passes true and the error popup passes false.
	/// </summary>
	public void CallPopUpMenu(Constants.PatchPopupState popupState)
	{
		if (popupState == Constants.PatchPopupState.PPS_PATCH_CONFIRM)
		{
			mPopup = UIController.Instance.CallPopUp("PatchContentsStart", this, true, (int)popupState);
		}
		else if (popupState == Constants.PatchPopupState.PPS_PATCH_ERROR)
		{
			mPopup = UIController.Instance.CallPopUp("PatchContentsError", this, false, (int)popupState);
		}
	}
}

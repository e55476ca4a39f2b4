/*
 * Fills both labels from the HelpLibrary entry for UIController's current ID; an unknown ID leaves
 * the labels as they were.
 */
using UnityEngine;

// ヘルプ項目の表示 (ヘルプ一覧やミッションのヘルプボタンがヘルプIDを渡して開く): タイトルと本文
public class UIHelpMenuController : UISubController
{
	public SpriteText titleLabel;
	public SpriteText textLabel;

	public override void Init()
	{
		PopUpData data = null;
		if (HelpLibrary.dataList.TryGetValue(UIController.Instance.CurrentID, out data))
		{
			titleLabel.Text = LanguageLibrary.GetText(data.Title);
			textLabel.Text = LanguageLibrary.GetText(data.Text);
		}
	}
}

/*
 * Builds and runs the help list. Init sets the title, points the shared scroll-view camera at a
 * band of the screen and fills the list once, from HelpLibrary's IDs sorted ascending. Each item
 * button calls OpenHelp by name. OpenHelp maps the tapped item's index back through helpIds to a
 * help ID, closes the list and opens HelpMenuPanel with that ID. Close turns off the camera and
 * empties the list, so the next Init builds it again.
 */
using UnityEngine;
using System.Collections.Generic;

// ヘルプ一覧 (サポートメニューの「遊び方」から開く)
// HelpLibrary の項目をヘルプID順に並べ, タップした項目を HelpMenuPanel で開く
public class UIHelpListController : UISubController
{
	public UIScrollList uiScrollList;
	public SpriteText titleLabel;

	private Camera viewCamera;
	private List<int> helpIds = new List<int>();

	public override void Init()
	{
		if (uiScrollList == null) return;

		if (titleLabel != null)
		{
			titleLabel.Text = LanguageLibrary.GetText("HowToPlayLabel");
		}

		viewCamera = UIController.Instance.UIScrollViewCamera;
		if (viewCamera != null)
		{
			viewCamera.orthographicSize = 0.62f;
			// The viewport band starts 17% up the screen and is 62% high, matching the 0.62
			// orthographic size.
			viewCamera.rect = new Rect(0.0f, 0.17f, 1.0f, 0.62f);
			uiScrollList.renderCamera = viewCamera;
			viewCamera.enabled = true;
		}

		// Close empties the list, so a reopened panel rebuilds it.
		if (uiScrollList.Count < 1)
		{
			CreateHelpList();
		}
	}

	private void CreateHelpList()
	{
		// Item i is added in this sorted order, so its list index is also its position in helpIds.
		helpIds = new List<int>(HelpLibrary.dataList.Keys);
		helpIds.Sort();

		foreach (int id in helpIds)
		{
			GameObject obj = Instantiate(Resources.Load("UIRes/HelpItem")) as GameObject;
			if (obj != null)
			{
				UIListButton listButton = obj.GetComponent<UIListButton>();
				obj.transform.Find("Label").GetComponent<SpriteText>().Text = LanguageLibrary.GetText(HelpLibrary.dataList[id].Title);
				listButton.scriptWithMethodToInvoke = this;
				listButton.methodToInvoke = "OpenHelp";
				uiScrollList.AddItem(obj);
			}
		}
	}

	// タップした項目のヘルプを開く
	private void OpenHelp()
	{
		if (uiScrollList.SelectedItem != null)
		{
			int id = helpIds[uiScrollList.SelectedItem.Index];
			// The ID is read before Close, because Close clears the list and the selected item
			// with it.
			Close();
			UIController.Instance.CallMenu("HelpMenuPanel", id, true, false, true);
		}
	}

	public override void Close()
	{
		if (viewCamera != null)
		{
			viewCamera.enabled = false;
		}

		if (uiScrollList != null)
		{
			uiScrollList.ClearList(true);
		}
	}

	public override void End()
	{
		Close();
	}
}

/*
 * Shows the picture book of every monster in MonsterLibrary as a scroll list, with a count of the
 * unlocked entries. Awake starts loading the ProfIcon asset bundle object into the static
 * assetObject and sets IsLoading while it runs. InitCoroutine waits for that load, then builds one
 * item per monster from a clone of the icon. Unlocked monsters get their picture-book name, and
 * the others show the unknown symbol. Tapping an item opens PictureBookMonsterPanel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPictureBookMonsterList : UISubController
{
	public UIScrollList uiScrollList;

	public SpriteText numberLabel;

	public SpriteText panelTitle;

	private int mSelectIndex;

	/// <summary>
	/// Static, so the loaded prefab is shared by all instances; it is kept inactive and cloned once
	/// per item.
	/// </summary>
	public static GameObject assetObject;

	private Camera viewCamera;

	private int openMonsterCount;

	public static bool IsLoading { get; set; }

	private void Awake()
	{
		StartCoroutine("LoadProfIcon");
	}

	private IEnumerator LoadProfIcon()
	{
		// Cleared first so that a failed load leaves it null, and the list is then not built.
		assetObject = null;
		IsLoading = true;
		string path = "P_Avatar:ProfIcon";
		BriterenPatchManager.Instance.LoadAssetBundleObject(base.gameObject, path);
		// Polls once per frame until the bundle request finishes.
		while (!BriterenPatchManager.Instance.IsDoneAssetBundleObject(path))
		{
			yield return new WaitForEndOfFrame();
		}
		BriterenPatchManager.ResultCode resultCode = BriterenPatchManager.Instance.CheckAssetBundleObject(path);
		if (resultCode == BriterenPatchManager.ResultCode.Success)
		{
			assetObject = (BriterenPatchManager.Instance.GetAssetBundleObject(base.gameObject, path) as GameObject);
			assetObject.active = false;
		}
		IsLoading = false;
	}

	public override void Init()
	{
		StartCoroutine("InitCoroutine");
	}

	public IEnumerator InitCoroutine()
	{
		while (IsLoading)
		{
			yield return new WaitForSeconds(0.1f);
		}
		if (panelTitle != null)
		{
			panelTitle.Text = LanguageLibrary.GetText("PetPictureBookTitle");
		}
		// When the asset or the list is missing, nothing is built and isInit stays false.
		if (!(assetObject == null))
		{
			if (!(uiScrollList == null))
			{
				uiScrollList.gameObject.active = true;
				viewCamera = UIController.Instance.UIScrollViewCamera;
				if (viewCamera != null)
				{
					viewCamera.orthographicSize = 0.62f;
					viewCamera.rect = new Rect(0f, 0.17f, 1f, 0.62f);
					uiScrollList.renderCamera = viewCamera;
				}
				Dictionary<int, List<bool>> openMonsters = CrazyTowerDatabaseHelper.Instance.SelectOpenMonsters();
				int openMonIdx = 0;
				int max = MonsterLibrary.Count;
				// Empty placeholders that are added to the list even if these ids have no data.
				GameObject finalPetObject = new GameObject();
				GameObject komane = new GameObject();
				GameObject renin = new GameObject();
				if (uiScrollList.Count <= 0)
				{
					for (int i = 0; i < max; i++)
					{
						int dataId = i;
						MonsterData data = MonsterLibrary.GetData(dataId);
						if (data != null)
						{
							GameObject gameObject = Object.Instantiate(Resources.Load("UIRes/MonsterItem")) as GameObject;
							bool isOpen = false;
							if (gameObject != null)
							{
								UIMonsterItem component = gameObject.GetComponent<UIMonsterItem>();
								if (component != null)
								{
									string monName = LanguageLibrary.GetText("UnknownSymbol");
									// Once as many ids have matched as the dictionary holds, later
									// monsters are not looked up. For example, with 3 open ids,
									// every monster after the third match shows as unknown.
									if (openMonsters.Count > openMonIdx && openMonsters.ContainsKey(i))
									{
										monName = data.PictureBookName;
										openMonIdx++;
										// This count is reset only in Close.
										openMonsterCount++;
										isOpen = true;
									}
									GameObject ProfIcon = Object.Instantiate(assetObject) as GameObject;
									component.InitSetting(ProfIcon, i, data.id, monName, this, isOpen);
								}
								// The final monster and ids 23 and 24 are held back and appended
								// after all the others, in that order.
								if (dataId == Constants.Monster.FinalMonsterId)
								{
									finalPetObject = gameObject;
								}
								else if (dataId == 23)
								{
									komane = gameObject;
								}
								else if (dataId == 24)
								{
									renin = gameObject;
								}
								else
								{
									uiScrollList.AddItem(gameObject);
								}
							}
						}
					}
				}
				uiScrollList.AddItem(finalPetObject);
				uiScrollList.AddItem(komane);
				uiScrollList.AddItem(renin);
				uiScrollList.ScrollToItem(mSelectIndex, 0f);
				if (viewCamera != null)
				{
					viewCamera.enabled = true;
				}
				if (numberLabel != null)
				{
					// For example, 12 open out of a library Count of 40 shows "12/40".
					numberLabel.Text = string.Format("{0:D}/{1:D}", openMonsterCount, max);
				}
				isInit = true;
			}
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
			uiScrollList.gameObject.active = false;
			openMonsterCount = 0;
		}
	}

	public override void End()
	{
		Close();
	}

	public void TapSelect(int index, int dataId)
	{
		// Stored so that the next build scrolls back to this item.
		mSelectIndex = index;
		UIController.Instance.CallMenu("PictureBookMonsterPanel", dataId);
	}
}

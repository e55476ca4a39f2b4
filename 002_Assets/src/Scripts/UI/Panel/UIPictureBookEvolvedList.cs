/*
 * Lists the evolution candidates of the monster whose id is UIController.Instance.CurrentID in a
 * scroll list, or a single final-monster item for rank 5 monsters other than the Valkyrie. Items
 * call back TapSelect or SelectFinalPet. Open entries open PictureBookMonsterPanel, and locked
 * ones raise a confirm popup priced at mNeedJewel. TapPopUpNextButton spends the jewels and
 * unlocks the entry, then either rebuilds the list through Init or refreshes the tapped item
 * through Reset. mAddList ties item positions to monster ids between these steps.
 */
using UnityEngine;

public class UIPictureBookEvolvedList : UISubController
{
	private enum EPopUp
	{
		/// <summary>
		/// -1 is the popup number given to the insufficient-jewel popup, and TapPopUpNextButton
		/// checks for it.
		/// </summary>
		eErrorJewel = -1
	}

	public UIScrollList uiScrollList;

	public SpriteText panelTitle;

	private MonsterData mData;

	private int mMonsterId = -1;

	/// <summary>
	/// Maps an item's position in the list to its monster id, and -1 marks an unused slot.
	/// </summary>
	private int[] mAddList = new int[6];

	private int mSelectIndex;

	private UIEvolvedItem mSelectItem;

	private int mNeedJewel = -1;

	private Camera viewCamera;

	/// <summary>
	/// Tells TapPopUpNextButton whether the unlock applies to the final monster or to a candidate.
	/// </summary>
	private bool isFinalPet;

	public MonsterData BaseData => mData;

	public override void Init()
	{
		mMonsterId = UIController.Instance.CurrentID;
		isFinalPet = false;
		mData = MonsterLibrary.GetData(mMonsterId);
		if (mData == null)
		{
			return;
		}
		if (panelTitle != null)
		{
			panelTitle.Text = LanguageLibrary.GetText("EvolutionListBtnLabel");
		}
		if (uiScrollList == null)
		{
			return;
		}
		uiScrollList.gameObject.active = true;
		viewCamera = UIController.Instance.UIScrollViewCamera;
		if (viewCamera != null)
		{
			// Limits the scroll view to a band 62% of the screen high that starts 17% up from the
			// bottom.
			viewCamera.orthographicSize = 0.62f;
			viewCamera.rect = new Rect(0f, 0.17f, 1f, 0.62f);
			uiScrollList.renderCamera = viewCamera;
		}
		int candidateMax = 6;
		int addedCount = 0;
		for (int i = 0; i < candidateMax; i++)
		{
			mAddList[i] = -1;
		}
		var openMonsters = CrazyTowerDatabaseHelper.Instance.SelectInfoOpenMonsters();
		if (openMonsters != null && mData.evolCandidates != null)
		{
			for (int j = 0; j < mData.evolCandidates.Length; j++)
			{
				// Copies the unlock state stored in the database into the candidate slots' open
				// flags.
				if (openMonsters.ContainsKey(mData.evolCandidates[j]))
				{
					mData.flags.open[j] = true;
				}
			}
		}
		// Rank 5 monsters, except the Valkyrie, show only the final monster item, which is always
		// at index 0.
		if (mData.rank == 5 && mData.id != Constants.Monster.ValkyrieId)
		{
			MonsterData data = MonsterLibrary.GetData(Constants.Monster.FinalMonsterId);
			if (data != null)
			{
				GameObject finalItem = Object.Instantiate(Resources.Load("UIRes/EvolvedItem")) as GameObject;
				if (finalItem != null)
				{
					UIEvolvedItem finalEvolvedItem = finalItem.GetComponent<UIEvolvedItem>();
					if (finalEvolvedItem != null)
					{
						bool isOpen = false;
						if (openMonsters != null && openMonsters.ContainsKey(Constants.Monster.FinalMonsterId))
						{
							isOpen = true;
						}
						finalEvolvedItem.InitSetting(addedCount, data, isOpen, this);
					}
					uiScrollList.AddItem(finalItem);
					isFinalPet = true;
				}
			}
		}
		else if (uiScrollList.Count <= 0)
		{
			// Builds items only when the list is empty.
			for (int i = 0; i < candidateMax; i++)
			{
				int candidateId = mData.evolCandidates[i];
				bool isNew = true;
				// Skips ids already listed. For candidates {10, 10, 11, -1, ...}, the second 10 is
				// skipped and -1 matches the filler, so mAddList becomes {10, 11, -1, ...}.
				for (int k = 0; k < candidateMax; k++)
				{
					if (mAddList[k] == candidateId)
					{
						isNew = false;
						break;
					}
				}
				if (!isNew)
				{
					continue;
				}
				MonsterData candidateData = MonsterLibrary.GetData(candidateId);
				if (candidateData != null)
				{
					GameObject item = Object.Instantiate(Resources.Load("UIRes/EvolvedItem")) as GameObject;
					if (item != null)
					{
						UIEvolvedItem evolvedItem = item.GetComponent<UIEvolvedItem>();
						if (evolvedItem != null)
						{
							evolvedItem.InitSetting(addedCount, candidateData, mData.IsOpenFlag(i), this);
						}
						uiScrollList.AddItem(item);
					}
					// Item positions can differ from candidate slots, which is why later code
					// compares ids rather than indexes.
					mAddList[addedCount] = candidateId;
					addedCount++;
				}
			}
		}
		// Returns the list to the item selected last.
		uiScrollList.ScrollToItem(mSelectIndex, 0f);
		if (viewCamera != null)
		{
			viewCamera.enabled = true;
		}
		isInit = true;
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
		}
		isFinalPet = false;
	}

	public override void End()
	{
		Close();
	}

	public override void Reset()
	{
		// Finds the first slot whose id equals the selected item's id and reinitialises only that
		// item with its updated open flag.
		for (int i = 0; i < 6; i++)
		{
			int candidateId = mData.evolCandidates[i];
			if (candidateId == mAddList[mSelectIndex] && mSelectItem != null)
			{
				MonsterData data = MonsterLibrary.GetData(candidateId);
				mSelectItem.InitSetting(mSelectIndex, data, mData.IsOpenFlag(i), this);
				break;
			}
		}
	}

	protected override void TapPopUpNextButton()
	{
		popup.Call();
		int no = popup.No;
		// Clears the stored number so a stale value is not read again.
		popup.No = 0;
		switch (no)
		{
		case -1:
			UIController.Instance.CallMenu("JewelMenuPanel");
			break;
		case 1:
			if (ApplicationDataManager.AppData.IsSubJewel(mNeedJewel))
			{
				if (isFinalPet)
				{
					// The final item is not recorded in mAddList, so the whole list is cleared and
					// rebuilt.
					CrazyTowerDatabaseHelper.Instance.UnlockMonsterInfo(Constants.Monster.FinalMonsterId);
					ApplicationDataManager.AppData.AddJewel(-mNeedJewel, 401, true);
					uiScrollList.ClearList(true);
					Init();
				}
				else
				{
					if (mData != null)
					{
						for (int i = 0; i < 6; i++)
						{
							int candidateId = mData.evolCandidates[i];
							// Every slot that holds the selected id is marked open.
							if (candidateId == mAddList[mSelectIndex])
							{
								mData.flags.open[i] = true;
								CrazyTowerDatabaseHelper.Instance.UnlockMonsterInfo(candidateId);
							}
						}
						ApplicationDataManager.AppData.AddJewel(-mNeedJewel, 401, true);
					}
					Reset();
				}
			}
			else
			{
				// The replacement popup carries number -1, so its next button leads to the jewel
				// menu.
				popup = UIController.InsufficientJewel(-1, this);
			}
			break;
		}
	}

	protected override void TapPopUpBackButton()
	{
		popup.Call();
	}

	protected override void TapPopUpCloseButton()
	{
		popup.Call();
	}

	/// <summary>
	/// index is the item's list position, and mAddList turns it back into a monster id.
	/// </summary>
	public void TapSelect(int index, bool isOpend, UIEvolvedItem item)
	{
		mSelectIndex = index;
		mSelectItem = item;
		mNeedJewel = 5;
		if (isOpend)
		{
			Close();
			int dataId = mAddList[mSelectIndex];
			UIController.Instance.CallMenu("PictureBookMonsterPanel", dataId);
		}
		else
		{
			string title = string.Empty;
			string msg = string.Format(LanguageLibrary.GetText("EvolutionCondConfirmMsg"), mNeedJewel);
			// Popup number 1 sends the confirmation to case 1 of TapPopUpNextButton.
			popup = UIController.Instance.CallPopUp(title, msg, string.Empty, this, true, 1);
		}
	}

	public void SelectFinalPet(bool isOpen)
	{
		mNeedJewel = 5;
		if (isOpen)
		{
			Close();
			int dataId = Constants.Monster.FinalMonsterId;
			UIController.Instance.CallMenu("PictureBookMonsterPanel", dataId);
		}
		else
		{
			string title = string.Empty;
			string msg = string.Format(LanguageLibrary.GetText("EvolutionCondConfirmMsg"), mNeedJewel);
			popup = UIController.Instance.CallPopUp(title, msg, string.Empty, this, true, 1);
		}
	}
}

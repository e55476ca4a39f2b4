// The game's own tutorial guide: which tutorial steps are done (flags of the save database's TutorialEntity, one per TutorialData.Id),
// and the step running now: its popup (PopUpKey), then the guide mark (UIHelpMark) on its target until the caller ends it, its board
// message, and its end (reward, the caller's callback, the table's Next step). A step the table does not know counts as done.
using System;
using System.Reflection;
using UnityEngine;

public class TutorialManager : MonoBehaviour, IPopUpListener
{
	const int FlagMax = 100;							// TutorialEntity._00 .. _99
	const int JewelLogTutorial = -30;					// jewel-log code of a step's reward
	const string HelpMarkPath = "UIRes/HelpMark";
	const string BattleTutorialKey = "t_Battle01";
	const string FinishBattleKey = "t_FinishBattle";
	const string FinishBusinessKey = "t_FinishBusiness";
	const string BreedingEndKey = "t_BreedingEnd";
	const string TutorialEndPanel = "TutorialEndMenuPanel";

	// The tower of the first run's battle tutorial, and where that battle stops for the item lesson.
	public TutorialFloorData[] tutorialFloors = new TutorialFloorData[0];
	public int tutorialBattleFloor = 3;
	public string battleItemTutorial = "t_BattleItem";

	private static TutorialManager self = null;
	private static bool isUnlockBreeding = false;
	private static readonly FieldInfo[] flagFields = MakeFlagFields();

	private TutorialData current = null;
	private GameObject markTarget = null;
	private bool isLock = false;
	private bool isPopup = false;
	private UIHelpMark helpMark = null;
	private bool isBattleTutorial = false;
	private bool isItemLesson = false;

	public static TutorialManager Instance
	{
		get
		{
			if (self == null)
			{
				self = FindObjectOfType(typeof(TutorialManager)) as TutorialManager;
				if (self == null)
				{
					self = new GameObject("TutorialManager").AddComponent<TutorialManager>();
				}
			}
			return self;
		}
	}

	// Runs each time a step's popup closes (set by the caller after StartTutorial); kept until EndTutorial or Init.
	public Action WhenPopupClose { get; set; }

	public bool IsTutorial
	{
		get { return current != null; }
	}

	public bool IsHiddenWindow
	{
		get { return !isPopup; }
	}

	public bool IsInputLock
	{
		get { return current != null && isLock; }
	}

	void Awake()
	{
		if (self == null)
		{
			self = this;
		}
	}

	void OnDestroy()
	{
		if (self == this)
		{
			self = null;
		}
	}

	#region flags
	private static FieldInfo[] MakeFlagFields()
	{
		FieldInfo[] fields = new FieldInfo[FlagMax];
		for (int i = 0; i < FlagMax; i++)
		{
			// Only public fields are found; i.ToString("00") names them _00 to _99 (7 gives _07),
			// and each must exist as a bool.
			fields[i] = typeof(GameTables.TutorialEntity).GetField("_" + i.ToString("00"));
		}
		return fields;
	}

	// 1 for each step done, by TutorialData.Id.
	public static int[] EndFlags
	{
		get
		{
			GameTables.TutorialEntity entity = CrazyTowerDatabase.TutorialEntityManager.GetEntity();
			int[] flags = new int[FlagMax];
			for (int i = 0; i < FlagMax; i++)
			{
				// No saved entity reads as no step done.
				flags[i] = entity != null && (bool)flagFields[i].GetValue(entity) ? 1 : 0;
			}
			return flags;
		}
	}

	public static bool IsFinish(string key)
	{
		TutorialData data = TutorialLibrary.GetData(key);
		return data == null || IsFinish(data.Id);
	}

	public static bool IsFinish(int id)
	{
		// An id outside 0..99 has no flag and always counts as done, so its step never runs.
		if (id < 0 || id >= FlagMax)
		{
			return true;
		}
		GameTables.TutorialEntity entity = CrazyTowerDatabase.TutorialEntityManager.GetEntity();
		return entity != null && (bool)flagFields[id].GetValue(entity);
	}

	public static void Finish(string key)
	{
		Finish(TutorialLibrary.GetData(key));
	}

	// Marks the step done and gives its reward the first time; the step running now also ends (mark, callback, next step).
	public static void Finish(TutorialData data)
	{
		if (data == null)
		{
			return;
		}
		if (self != null && self.current == data)
		{
			// Complete drops the step before it calls Finish again, so that call takes the flag
			// path below instead of coming back here.
			self.Complete();
			return;
		}
		// The reward goes only with the first finish; a second finish stops here.
		if (IsFinish(data.Id))
		{
			return;
		}
		SetFlags(data.Id, data.Id, true);
		if (data.Coin > 0)
		{
			ApplicationDataManager.AppData.AddCoin(data.Coin, true, true);
		}
		if (data.Jewel > 0)
		{
			ApplicationDataManager.AppData.AddJewel(data.Jewel, JewelLogTutorial, true, true);
		}
	}

	public static void ResetFlag(TutorialData data)
	{
		if (data != null)
		{
			SetFlags(data.Id, data.Id, false);
		}
	}

	public static void AllFinish()
	{
		SetFlags(0, FlagMax - 1, true);
	}

	public static void AllReset()
	{
		SetFlags(0, FlagMax - 1, false);
		isUnlockBreeding = false;
	}

	private static void SetFlags(int from, int to, bool value)
	{
		// The whole range must fit in 0..99, or nothing is written.
		if (from < 0 || to >= FlagMax)
		{
			return;
		}
		// With no saved entity, a new one is filled and saved, holding only the flags set here.
		GameTables.TutorialEntity entity = CrazyTowerDatabase.TutorialEntityManager.GetEntity() ?? new GameTables.TutorialEntity();
		for (int i = from; i <= to; i++)
		{
			flagFields[i].SetValue(entity, value);
		}
		CrazyTowerDatabase.TutorialEntityManager.SaveEntity(entity);
	}

	public static bool IsFinishBattleTutorial()
	{
		return IsFinish(BattleTutorialKey);
	}

	public static bool IsFinishBusinessTutorial()
	{
		return IsFinish(FinishBusinessKey);
	}

	// Breeding stays locked to the first room until the breeding tutorial is over or the breeding menu lifts the lock for this run.
	public static bool IsLockBreeding()
	{
		// The lift is static and unsaved: it lasts until the app restarts or AllReset runs.
		return !isUnlockBreeding && !IsFinish(BreedingEndKey);
	}

	public static void UnLockBreeding()
	{
		isUnlockBreeding = true;
	}
	#endregion

	#region running step
	// Forgets the running step of the scene left behind (its mark went with that scene); a step that this scene's objects
	// started on a mark of theirs before InitController.Start (the entrance's slot step) keeps running.
	public void Init()
	{
		if (markTarget == null)
		{
			Drop();
			WhenPopupClose = null;
		}
		isBattleTutorial = false;
		isItemLesson = false;
	}

	// Runs a step: its popup first, then the guide mark on markObject until EndTutorial (no mark: the step ends with the popup).
	// whenEnd runs when the step ends. With isInputLock no menu opens while the step runs. A step already done does not run
	// again (the apartment menu starts t_Neet each time once t_JewelB is done): as an unknown step, it only runs whenEnd.
	public void StartTutorial(string key, GameObject markObject = null, bool isInputLock = false, Action whenEnd = null)
	{
		TutorialData data = TutorialLibrary.GetData(key);
		if (data == null || IsFinish(data.Id))
		{
			// An unknown or done step still runs whenEnd at once, before this returns, so callers
			// can chain on it either way.
			if (whenEnd != null)
			{
				whenEnd();
			}
			return;
		}
		if (key == FinishBusinessKey)
		{
			// The business tutorial ends on its own panel (UITutorialEndMenuController), which finishes the step and gives the reward.
			if (UIController.Instance != null)
			{
				UIController.Instance.GenerateMissionBattle();
				UIController.Instance.CallMenu(TutorialEndPanel, 0, true, false, true, whenEnd);
			}
			return;
		}
		if (markObject == null)
		{
			markObject = DefaultTarget(key);
		}
		if (markObject == null && current != null && markTarget != null)
		{
			// A step that only says something does not take the place of one that waits for the player's tap.
			return;
		}

		if (!isPopup)
		{
			// A step that was read ends as done when a step starts in its place; asked for again, it does not show again.
			Complete();
			if (IsFinish(data.Id))
			{
				return;
			}
		}
		// A step whose popup is still open is dropped unfinished, and its whenEnd does not run.
		Drop();
		current = data;
		data.WhenEnd = whenEnd;
		markTarget = markObject;
		isLock = isInputLock;
		if (UIController.Instance != null)
		{
			UIController.Instance.SettingTutorialBoard(data.BoardMessage);
		}
		// With no popup to show, the mark shows or the step ends at once.
		if (!ShowPopup(data))
		{
			AfterPopup();
		}
	}

	// The target of a step that its caller starts without one: the part that the step is about, got ready by its owner.
	private static GameObject DefaultTarget(string key)
	{
		switch (key)
		{
			case "t_LuckyTime1":
				return LuckyTimeController.Instance != null ? LuckyTimeController.Instance.StartTutorial() : null;
			case "t_Slothowto":
				return EntranceController.Instance != null ? EntranceController.Instance.StartTutorial() : null;
		}
		return null;
	}

	public bool IsCurrentHelp(string key)
	{
		return current != null && current.DataKey == key;
	}

	// Ends the running step as done.
	public void EndTutorial()
	{
		// Cleared first, so the next step that Complete may start does not inherit this callback.
		WhenPopupClose = null;
		Complete();
	}

	// Hides or shows again the guide mark of the running step; returns whether it was hidden before.
	public bool HideMark(bool isHidden)
	{
		bool wasHidden = helpMark == null || helpMark.IsHidden;
		if (isHidden)
		{
			if (!wasHidden)
			{
				helpMark.Hide(true);
			}
		}
		else if (current != null && markTarget != null && !isPopup)
		{
			ShowMark();
		}
		return wasHidden;
	}

	private void Complete()
	{
		TutorialData data = current;
		if (data == null)
		{
			return;
		}
		// current must be null before Finish, or Finish would see the same step and call Complete
		// again without end.
		Drop();
		Finish(data);
		Action whenEnd = data.WhenEnd;
		// Cleared before the call, so a whenEnd that ends or starts steps cannot run it twice.
		data.WhenEnd = null;
		if (whenEnd != null)
		{
			whenEnd();
		}
		// whenEnd may destroy this manager (a scene load) or start a step of its own; then Next is
		// not started.
		if (this == null || current != null)
		{
			return;
		}
		string next = data.Next;
		// An empty Next or "none" ends the chain; a Next already done is skipped, and its own Next
		// with it.
		if (!string.IsNullOrEmpty(next) && next != "none" && !IsFinish(next))
		{
			StartTutorial(next);
		}
	}

	// Leaves the running step without finishing it: its popup, mark and board message go.
	private void Drop()
	{
		if (isPopup)
		{
			isPopup = false;
			ApplicationDataManager.AppData.IsPause = false;
			CallNextPopup();
		}
		if (current != null && UIController.Instance != null)
		{
			UIController.Instance.SettingTutorialBoard(string.Empty);
		}
		current = null;
		markTarget = null;
		isLock = false;
		if (helpMark != null && !helpMark.IsHidden)
		{
			helpMark.Hide(true);
		}
	}

	// The step's popup over whatever popup is open (that one comes back after); the game pauses until it is read.
	private bool ShowPopup(TutorialData data)
	{
		if (UIController.Instance == null || UIController.Instance.popup == null || string.IsNullOrEmpty(data.PopUpKey))
		{
			return false;
		}
		PopUpData popupData = PopUpLibrary.GetData(data.PopUpKey);
		if (popupData == null)
		{
			return false;
		}
		string title = LanguageLibrary.GetText(popupData.Title);
		string text = LanguageLibrary.GetText(popupData.Text);
		UIController.Instance.EnforcementCallPopUp(title, text, popupData.Icon, this, false, 0);
		isPopup = true;
		ApplicationDataManager.AppData.IsPause = true;
		return true;
	}

	// The popup shows what waited behind the step's popup, or goes.
	private static void CallNextPopup()
	{
		if (UIController.Instance != null && UIController.Instance.popup != null)
		{
			UIController.Instance.popup.Call();
		}
	}

	public void TapPopUpNextButton()
	{
		OnPopupClosed();
	}

	public void TapPopUpBackButton()
	{
		OnPopupClosed();
	}

	public void TapPopUpCloseButton()
	{
		OnPopupClosed();
	}

	private void OnPopupClosed()
	{
		if (!isPopup)
		{
			return;
		}
		// Cleared before WhenPopupClose, so a step it starts sees no open popup and a second tap
		// does nothing.
		isPopup = false;
		CallNextPopup();
		if (WhenPopupClose != null)
		{
			WhenPopupClose();
		}
		AfterPopup();
	}

	// The step's text is read: the game runs again, then the mark shows or, without one, the step ends.
	private void AfterPopup()
	{
		ApplicationDataManager.AppData.IsPause = false;
		if (current == null)
		{
			return;
		}
		if (markTarget != null)
		{
			ShowMark();
		}
		else
		{
			Complete();
		}
	}

	private void ShowMark()
	{
		if (helpMark == null)
		{
			// The mark is made once and reused for every later step.
			UnityEngine.Object prefab = Resources.Load(HelpMarkPath);
			GameObject obj = prefab != null ? Instantiate(prefab) as GameObject : null;
			helpMark = obj != null ? obj.GetComponent<UIHelpMark>() : null;
		}
		if (helpMark != null)
		{
			helpMark.Setting(markTarget, current.Offset, current.Degree);
		}
	}
	#endregion

	#region first run
	// The tower of the battle tutorial in place of the saved one (not stored): tutorialFloors from the first floor up, all built.
	public void GenerateTotorialTower()
	{
		// Floor numbers run on across entries: {A x2, B x1} fills BaseFloor+1 and +2 with A, and
		// +3 with B.
		int floorNo = 0;
		foreach (TutorialFloorData floor in tutorialFloors)
		{
			// An entry not in the shop table is skipped and takes no floor number.
			if (floor == null || !ShopLibrary.dataList.ContainsKey(floor.floorId))
			{
				continue;
			}
			ShopData shop = ShopLibrary.GetData(floor.floorId);
			for (int i = 0; i < floor.num; i++)
			{
				floorNo++;
				FloorData floorData;
				int floorType;
				if (shop.IndustryType == 0)
				{
					floorData = new ResidentialFloorData();
					floorType = 1;
				}
				else
				{
					floorData = new CommercialFloorData();
					floorType = 2;
				}
				floorData.Setup(floorNo, floor.floorId, floorType, shop.IndustryType, shop.nameEn);
				floorData.Normal();
				FloorManager.FloorDataList[FloorManager.BaseFloor + floorNo] = floorData;
			}
		}
	}

	// The first run's battle: the first normal mission against the tutorial tower.
	public void TutorialBattleStart()
	{
		MissionData mission = MissionLibrary.GetData(1, 1);
		if (mission == null || BattleController.Instance == null)
		{
			// No battle to fight: the tutorial is passed, and the tutorial tower gives way to the saved one.
			Finish(BattleTutorialKey);
			Application.LoadLevel((int)Constants.Scene.GAME);
			return;
		}
		isBattleTutorial = true;
		isItemLesson = false;
		BattleController.Instance.InitBattle(mission, true);
	}

	// The enemy climbed to floor: at tutorialBattleFloor (or just below the top) it waits while the bomb item is shown.
	public void UpdateTutorialBattle(int floor)
	{
		if (!isBattleTutorial || isItemLesson
			|| floor < Mathf.Min(tutorialBattleFloor, FloorManager.FloorCount - 1))
		{
			return;
		}
		isItemLesson = true;
		EnemyController enemy = BattleController.Instance.Enemy;
		if (enemy != null)
		{
			enemy.SetPause(true);
		}
		GameObject bomb = null;
		if (UIController.Instance != null && UIController.Instance.BattleItem != null)
		{
			// The lesson's tap on the bomb unlocks every item (BattleController.GenerateBattleItem): the bomb alone opens first.
			UIController.Instance.BattleItem.UnLock(3);
			bomb = UIController.Instance.BattleItem.BombObject;
		}
		// The enemy resumes in whenEnd, which also runs at once when the lesson is already done.
		StartTutorial(battleItemTutorial, bomb, false, delegate ()
		{
			if (enemy != null)
			{
				enemy.SetPause(false);
			}
		});
	}

	// A won first-run battle ends through its own panels (the win panel, then the floor upgrade list ends the battle): then
	// the battle tutorial ends as after a lost one.
	void Update()
	{
		if (isBattleTutorial && BattleController.Instance != null && !BattleController.Instance.IsTutorialBattle)
		{
			// TutorialBattleEnd clears isBattleTutorial, so this fires once.
			TutorialBattleEnd(true);
		}
		// The floors' own steps (FloorController.CheckTutorial: building, tenants, staff, stock) start on the main tower while
		// no other step runs and no menu is open.
		if (current == null && !UIController.IsOpenMenu && ApplicationDataManager.AppData.IsNormalMode()
			&& IsFinish(FinishBattleKey) && !IsFinishBusinessTutorial())
		{
			FloorManager.CheckTutorial();
		}
	}

	// The first run's battle is over (the enemy reached the top, or fell): the battle tutorial's popups are read, then the
	// main scene starts again on the saved tower.
	public void TutorialBattleEnd(bool isWin)
	{
		if (!isBattleTutorial)
		{
			return;
		}
		isBattleTutorial = false;
		Drop();
		if (BattleController.Instance != null && BattleController.Instance.IsTutorialBattle)
		{
			BattleController.Instance.BattleEnd();
		}
		// If either step is done, its whenEnd runs at once, so the scene still reloads.
		StartTutorial(BattleTutorialKey, null, false, delegate ()
		{
			StartTutorial(FinishBattleKey, null, false, delegate ()
			{
				Application.LoadLevel((int)Constants.Scene.GAME);
			});
		});
	}
	#endregion
}

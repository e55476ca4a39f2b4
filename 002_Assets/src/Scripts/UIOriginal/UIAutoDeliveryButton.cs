/*
 * Sells finished goods and starts new deliveries across the commercial floors, charging a jewel
 * fee for each run. Start routes button taps to TapButton by name. TapButton runs two checks and
 * then shows either a confirmation popup or a no-target popup. The confirmation's Next button
 * checks the jewel balance and starts DoAutoDeliveryCoroutine, which works floor by floor, shows a
 * summary popup, then saves floor data and charges the jewels. mPopup holds the popup last shown,
 * and its No value picks the branch in TapPopUpNextButton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIAutoDeliveryButton : Layout2D
{
	/// <summary>
	/// Found on the same GameObject in Awake; Start routes its taps to TapButton and Hide forwards
	/// to it.
	/// </summary>
	UISpriteGroupButton yamato = null;
	/// <summary>
	/// Popup last shown by this button; each CallPopUp here passes one of the popupNo constants,
	/// which TapPopUpNextButton reads back as No.
	/// </summary>
	UIPopUpMenu mPopup = null;
	
	/// <summary>
	/// The first instance to wake keeps the slot.
	/// </summary>
	public static UIAutoDeliveryButton Instance = null;
	
	/// <summary>
	/// True from the start of DoAutoDeliveryCoroutine until the save and jewel charge finish, which
	/// is after the summary popup is already up.
	/// </summary>
	public bool IsWorking = false;
	/// <summary>
	/// Set in TapPopUpNextButton before the coroutine starts and cleared once the summary popup is
	/// shown, earlier than IsWorking.
	/// </summary>
	private bool isCoroutineRunning = false;
	/// <summary>
	/// Jewel fee per run: inserted into the confirmation text, checked with IsSubJewel, and
	/// subtracted after the save.
	/// </summary>
	private readonly int autoDeliveryJewel = 5;
	
	public UIAutoDeliveryButton()
	{
	}
	
	protected override void Awake()
    {
        base.Awake();
		if (yamato == null) {
			yamato = GetComponent<UISpriteGroupButton>();
		}
		if (Instance == null) {
			Instance = this;
		}
    }
	
    // Use this for initialization
    void Start()
    {
		if (yamato != null) {
			yamato.button.scriptWithMethodToInvoke = this;
			yamato.button.methodToInvoke = "TapButton";

			IsWorking = false;
		}
    }
	
	void TapButton()
	{
		// Taps are ignored while a menu is open.
		if (UIController.IsOpenMenu) {
			return;
		}
		// IsPossibleToDeliver must find a floor whose trial StartDeliverItem returns 0 or that has
		// a finished slot, and DoAutoDelivery(true) must find a finished or deliverable slot; if
		// either fails, the no-target popup is shown.
		if (IsPossibleToDeliver()) {
			if (DoAutoDelivery(true)) {
				PopUpData data = PopUpLibrary.GetData("AutoDeliveryExcuteConfirm");
				if (data != null) {
					string title = LanguageLibrary.GetText( data.Title );
					string text = LanguageLibrary.GetText( data.Text );
					// The fee fills placeholder {0} of the localized text.
					text = string.Format(text, autoDeliveryJewel);
					mPopup = UIController.Instance.CallPopUp(title, text, data.Icon, this, true, popupNoDoAutoDelivery);
				}
			} else {
				PopUpData data = PopUpLibrary.GetData("AutoDeliveryNoTargetFloor");
				if (data != null) {
					string title = LanguageLibrary.GetText( data.Title );
					string text = LanguageLibrary.GetText( data.Text );
					mPopup = UIController.Instance.CallPopUp(title, text, data.Icon, this, false, popupNoNoTargetFloor);
				}
			}
		} else {
			PopUpData data = PopUpLibrary.GetData("AutoDeliveryNoTargetFloor");
			if (data != null) {
				string title = LanguageLibrary.GetText( data.Title );
				string text = LanguageLibrary.GetText( data.Text );
				mPopup = UIController.Instance.CallPopUp(title, text, data.Icon, this, false, popupNoNoTargetFloor);
			}
		}
	}
	
	/// <summary>
	/// Values passed to CallPopUp and read back as mPopup.No in TapPopUpNextButton.
	/// </summary>
	private const int popupNoDoAutoDelivery = 0;
	private const int popupNoNotEnoughCoin = 1;
	private const int popupNoNotEnoughJewel = 2;
	private const int popupNoNoTargetFloor = 3;
	private const int popupNoNoAutoDeliveryEnd = 4;
	
	/// <summary>
	/// Eligible floors have an id of 10 or more and are not residential. Totals gathered here feed
	/// the summary popup, and the jewel fee is charged only after the save at the end.
	/// </summary>
	IEnumerator DoAutoDeliveryCoroutine()
	{
		IsWorking = true;
		// The dimension buttons are disabled for the run and re-enabled at the end, in both cases
		// only when they are not hidden.
		if (! FloorManager.Instance.CloudDimButtonUP.IsHide()) {
			FloorManager.Instance.CloudDimButtonUP.Disable();
		}
		if (! FloorManager.Instance.CloudDimButtonDN.IsHide()) {
			FloorManager.Instance.CloudDimButtonDN.Disable();
		}

		int totalCoinVal = 0;
		int totalDeliveryCount = 0;
		int totalInstanceDeliveryCount = 0;
		int totalStartSellCount = 0;
		bool isCoinLack = false;

		// Held true until the commit below finishes, then reset.
		InitController.DoNotSuspendForSNS = true;

		foreach (int fid in FloorManager.FloorList.Keys) {
			if (fid < 10) { // for-Keys
				continue;
			}
			if (FloorManager.FloorDataList[fid].IsResidential()) {
				continue;
			}

			int deliverableIdx = -1;

			// Finished slots are sold before any other check, so selling still happens on floors
			// later skipped for active deliveries or after coins run out.
			for (int idx = 0; idx < 4; idx++) {
				if (FloorManager.FloorList[fid].IsFinishDelivering(idx)) {
					yield return StartCoroutine(FloorManager.FloorList[fid].StartSellItemCoroutine(idx));
					totalStartSellCount++;
				}
			}

			// 配送中のアイテムが残っている場合は搬入しない
			bool wasDelivering = false;
			// A floor with any slot still delivering with a worker present gets no new delivery.
			for (int idx = 0; idx < 4; idx++) {
				if (FloorManager.FloorList[fid].IsDelivering(idx) && FloorManager.FloorList[fid].IsWorkerExist(idx)) {
					wasDelivering = true;
				}
			}
			if (wasDelivering) {
				continue;
			}
			// Once a delivery reports a coin shortage, later floors only pass through the selling
			// loop above.
			if (isCoinLack) {
				continue;
			}
			
			bool isDeliverableItemAvailable = true;
			// Repeats on the same floor, each pass taking the lowest deliverable slot with a
			// worker; only an instant result (-4) keeps the loop going, and any other result ends
			// this floor.
			while (isDeliverableItemAvailable) {
				deliverableIdx = -1;
				// 1フロア(同一住人複数配送対応)ごとに配送
				for (int idx = 0; idx < 4; idx++) {
					if (FloorManager.FloorList[fid].IsDeliverable(idx) && FloorManager.FloorList[fid].IsWorkerExist(idx)) {
						deliverableIdx = idx;
						break;
					}
				}
				if (deliverableIdx != -1) {
					int resultVal = 0;
					int coinVal = 0;

					// Results come back through the two callbacks; each stays 0 if its callback is
					// never called.
					yield return StartCoroutine(FloorManager.FloorList[fid].StartDeliverItemCoroutine(deliverableIdx,
																									  value => resultVal = value,
																									  value => coinVal = value));

					// Only deliveries that report coins are counted; for example, deliveries worth
					// 30 and 20 coins give totalCoinVal 50 and totalDeliveryCount 2.
					if (coinVal > 0) {
						totalCoinVal += coinVal;
						totalDeliveryCount++;
					}
					// An instant result is sold at once and counted both as an instant delivery
					// and as a sale.
					if (resultVal == -4) { // instant
						FloorManager.FloorList[fid].StartSellItem(0, deliverableIdx, true);
						totalInstanceDeliveryCount++;
						totalStartSellCount++;
					} else if (resultVal == -1) { // coin-lack
						isCoinLack = true;
						isDeliverableItemAvailable = false;
					} else { // other error
						isDeliverableItemAvailable = false;
					}
				} else {
					isDeliverableItemAvailable = false;
				}
			}
		}
		
		// pop-up
		PopUpData popupData = PopUpLibrary.GetData("AutoDeliveryFinish");
		if (popupData != null) {
			string title = LanguageLibrary.GetText( popupData.Title );
			string message = string.Format(LanguageLibrary.GetText(popupData.Text), totalCoinVal, totalDeliveryCount, totalStartSellCount, totalInstanceDeliveryCount);
			// With no coins gathered, the text key with "2" appended is used and only the sale
			// count is shown.
			if (totalCoinVal < 1) {
				message = string.Format(LanguageLibrary.GetText(popupData.Text+"2"), totalStartSellCount);
			}
			mPopup = UIController.Instance.CallPopUp(title, message, popupData.Icon, this, false, popupNoNoAutoDeliveryEnd);
		}
		// Cleared once the summary popup is up; the commit below runs after one more frame.
		isCoroutineRunning = false;
		yield return null;

		// commit order
		bool isJewelConsumeCommit = true;
		// Floors are saved first. When both delivery lists exist and have equal counts, the fee is
		// charged only if UpdateFloorInfoDeliveryList returns true; otherwise it is charged
		// unconditionally.
		CrazyTowerDatabaseHelper.Instance.UpdateAllTables(FloorManager.CollectSavableFloorList(false), false);
		if (FloorManager.Instance.deliveryDataListForCoroutine != null && FloorManager.Instance.deliveryIdxListForCoroutine != null &&
			FloorManager.Instance.deliveryDataListForCoroutine.Count == FloorManager.Instance.deliveryIdxListForCoroutine.Count) {
			isJewelConsumeCommit = false;
			isJewelConsumeCommit = CrazyTowerDatabaseHelper.Instance.UpdateFloorInfoDeliveryList(
				FloorManager.Instance.deliveryDataListForCoroutine,
				FloorManager.Instance.deliveryIdxListForCoroutine,
				MoveTowerDimension.Instance.CurrentDimension);
			// Both lists are cleared whatever the update returned.
			FloorManager.Instance.deliveryDataListForCoroutine.Clear();
			FloorManager.Instance.deliveryIdxListForCoroutine.Clear();
		}
		if (isJewelConsumeCommit) {
			// The fee is added negated, after the floor data has been saved.
			ApplicationDataManager.AppData.AddJewel(-autoDeliveryJewel,
													140,
													true,
													true);
			// coin-jewel
			CrazyTowerDatabaseHelper.Instance.UpdateCoinJewel(0, 0);
		}

		InitController.DoNotSuspendForSNS = false;
		IsWorking = false;
		// ボタンを復活させる
		if (! FloorManager.Instance.CloudDimButtonUP.IsHide()) {
			FloorManager.Instance.CloudDimButtonUP.Enable();
		}
		if (! FloorManager.Instance.CloudDimButtonDN.IsHide()) {
			FloorManager.Instance.CloudDimButtonDN.Enable();
		}
	}

	/// <summary>
	/// Returns true at the first eligible floor with no slot delivering under a worker where either
	/// the lowest deliverable slot with a worker gets 0 from StartDeliverItem, or any slot has
	/// finished delivering. A floor with an active delivery is skipped even if it has finished
	/// slots.
	/// </summary>
	private bool IsPossibleToDeliver()
	{
		foreach (int fid in FloorManager.FloorList.Keys) {
			if (fid < 10) { // for-Keys
				continue;
			}
			if (FloorManager.FloorDataList[fid].IsResidential()) {
				continue;
			}
			
			// 配送中のアイテムが残っている場合は搬入しない
			bool wasDelivering = false;
			for (int idx = 0; idx < 4; idx++) {
				if (FloorManager.FloorList[fid].IsDelivering(idx) && FloorManager.FloorList[fid].IsWorkerExist(idx)) {
					wasDelivering = true;
				}
			}
			if (wasDelivering) {
				continue;
			}

			int deliverableIdx = -1;
			for (int idx = 0; idx < 4; idx++) {
				if (FloorManager.FloorList[fid].IsDeliverable(idx) && FloorManager.FloorList[fid].IsWorkerExist(idx)) {
					deliverableIdx = idx;
					break;
				}
			}
			if (deliverableIdx != -1) {
				int result = FloorManager.FloorList[fid].StartDeliverItem(0, deliverableIdx, string.Empty, true, true);
				if (result == 0) {
					// 配送可能
					return true;
				}
			}
			for (int idx = 0; idx < 4; idx++) {
				if (FloorManager.FloorList[fid].IsFinishDelivering(idx)) {
					return true;
				}
			}
		}
		
		return false;
	}
	/// <summary>
	/// With isVerifyOnly true, returns true at the first finished slot or deliverable slot with a
	/// worker, before any sell or delivery call; finished slots count even on floors with active
	/// deliveries. With false, it sells and delivers without yielding or totals and returns false.
	/// </summary>
	private bool DoAutoDelivery(bool isVerifyOnly=false)
	{
		foreach (int fid in FloorManager.FloorList.Keys) {
			if (fid < 10) { // for-Keys
				continue;
			}
			if (FloorManager.FloorDataList[fid].IsResidential()) {
				continue;
			}

			int deliverableIdx = -1;

			for (int idx = 0; idx < 4; idx++) {
				if (FloorManager.FloorList[fid].IsFinishDelivering(idx)) {
					if (isVerifyOnly) {
						return true;
					}
					// 売り払う
					FloorManager.FloorList[fid].StartSellItem(0, idx, true);
				}
			}
			
			// 配送中のアイテムが残っている場合は搬入しない
			bool wasDelivering = false;
			for (int idx = 0; idx < 4; idx++) {
				if (FloorManager.FloorList[fid].IsDelivering(idx) && FloorManager.FloorList[fid].IsWorkerExist(idx)) {
					wasDelivering = true;
				}
			}
			if (wasDelivering) {
				continue;
			}
			
			bool isDeliverableItemAvailable = true;
			while (isDeliverableItemAvailable) {
				// 1フロア(同一住人複数配送対応)ごとに配送
				deliverableIdx = -1;
				for (int idx = 0; idx < 4; idx++) {
					if (FloorManager.FloorList[fid].IsDeliverable(idx) && FloorManager.FloorList[fid].IsWorkerExist(idx)) {
						if (isVerifyOnly) {
							return true;
						}
						deliverableIdx = idx;
						break;
					}
				}
				if (deliverableIdx != -1) {
					if (isVerifyOnly) {
						return true;
					}
					// Unlike the coroutine, a coin shortage (-1) ends only this floor, and later
					// floors still try to deliver.
					int result = FloorManager.FloorList[fid].StartDeliverItem(0, deliverableIdx, string.Empty, true, false);
					if (result == -4) { // instant
						if (isVerifyOnly) {
							return true;
						}
						FloorManager.FloorList[fid].StartSellItem(0, deliverableIdx, true);
					} else if (result == -1) { // coin-lack
						isDeliverableItemAvailable = false;
					} else { // other error
						isDeliverableItemAvailable = false;
					}
				} else {
					isDeliverableItemAvailable = false;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Hides by default; Show passes false.
	/// </summary>
	public void Hide(bool isHidden=true)
	{
		yamato.Hide(isHidden);
	}
	
	public void Show()
	{
		// 強制受取中は処理しない
		if (TutorialManager.Instance.IsTutorial) {
			return;
		}
		Hide(false);
	}
	
	virtual public void TapPopUpNextButton()
	{
		// The popup is hidden before branching, so cases with no action simply close it; the
		// finish popup (4) matches no case and is only hidden.
		mPopup.Hide(true);

		switch (mPopup.No) {
		case popupNoDoAutoDelivery:
			{
				// Blocks a second run while the coroutine has not yet shown its summary popup.
				if (isCoroutineRunning) {
					return;
				}

				// The balance is only checked here; the fee is taken at the end of the coroutine.
				if (ApplicationDataManager.AppData.IsSubJewel(autoDeliveryJewel)) {
					isCoroutineRunning = true;
					StartCoroutine(DoAutoDeliveryCoroutine());
				} else {
					// mPopup now refers to the shortage popup, which is shown explicitly.
					mPopup = UIController.InsufficientJewel(2, this);
					mPopup.Hide(false);
				}
			}
			break;
		case popupNoNotEnoughCoin:
			break;
		case popupNoNotEnoughJewel:
			// Next on the jewel-shortage popup opens the jewel menu.
			UIController.Instance.CallMenu("JewelMenuPanel", 0);
			break;
		case popupNoNoTargetFloor:
			break;
		}
	}
	
	virtual public void TapPopUpBackButton()
	{
		mPopup.Call(); // =Close:元画面へ戻す
	}
	
	virtual public void TapPopUpCloseButton()
	{
		this.TapPopUpBackButton(); // ポップアップを閉じる
	}
	
	void OnDestroy()
	{
		// Clears the static slot even when this object was not the one stored in it.
		Instance = null;
	}
}

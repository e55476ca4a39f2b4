/*
 * Starts random floor events on a timer. SetEventStartTime sets stTime EventLotterySecond seconds
 * ahead, and once that time has passed, Update starts one event per elapsed interval, up to five
 * running at once. Each event starts through StartEventCoroutine, which waits for AvatarManager
 * loading and then asks a random floor to generate an event. Success clears isSetTime so the next
 * Update sets and saves a new time; failure sets a new time at once. RestoreEventListCoroutine
 * replays stored events for a dimension and then catches up on missed intervals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class EventManager : MonoBehaviour {

	public const int MAX_EVENT = 5;
	/// <summary>
	/// Static, so every instance shares it; StartEventCoroutine and restore raise it, EndEvent
	/// lowers it and ResetCount zeroes it.
	/// </summary>
	private static int eventCount = 0;
	
	// SE
	public AudioClip seEvent = null;
	
	private DateTime stTime;
	private bool isSetTime = false;
	private ApplicationData myAppData;
	
	private bool isInit = false;

	/// <summary>
	/// Only the first instance is kept; later ones leave it unchanged.
	/// </summary>
	public static EventManager self = null;

	public static EventManager Instance {
		get {	return self;	}
	}
	
	public static int EventCount {
		get {	return eventCount;	}
	}

	public DateTime StartTime{
		get {
			return this.stTime;
		}
		set {
			stTime = value;
		}
	}
	
	public bool IsSetTime {
		get {
			return isSetTime;
		}
	}

	void Awake () {
		if (self == null) {
			self = this;
		}

		myAppData = ApplicationDataManager.AppData;
	}
	
	void Start () {
		// The first start time is set without being saved to the database.
		SetEventStartTime (false);
		isInit = true;	
	}
	
	void Update () {
		if(isInit)
		{
			// 共有オフィスを最初から作成済みでない時は何もしない
			if(!TutorialManager.IsFinishBusinessTutorial())
			{
				return;
			}
			
			if(myAppData.IsBattleMode()){
				return;
			}

			// レイド中
			if(myAppData.IsRaidMode()){
				return;
			}

			// イベントが5個未満の場合のみ処理
			if(eventCount < 5)
			{
				// まだ開始時間が設定されていない場合は設定する
				if (isSetTime)
				{
					System.TimeSpan span = stTime - DateTime.Now;
					if((int)span.TotalSeconds < 0 && !AvatarManager.IsLoading)
					{
						// Starts one event per elapsed interval plus one. Example: interval 60 and
						// 150 seconds overdue give 150 / 60 + 1 = 3 tries, stopping early at five
						// running events.
						int count = (int)-span.TotalSeconds/GameParameter.Instance.EventLotterySecond + 1;
						for (int i = 0; (i < Mathf.Abs(count) && eventCount < 5); i++)
						{
							StartEvent();
						}
					}
				}else{
					SetEventStartTime();
				}
			}
		}
	}

	// イベント開始時間を設定
	private void SetEventStartTime(bool isSave = true)
	{
		DateTime now = System.DateTime.Now;
		int second = GameParameter.Instance.EventLotterySecond;
		stTime = now.AddSeconds(second);
		isSetTime = true;
		
		if(isSave)
		{
			// 次回のイベント開始時間をdbに保存する
			CrazyTowerDatabaseHelper.Instance.InsertNextEventTime(stTime);
		}
	}
	
	// イベント抽選
	private int EventLottery()
	{
		int count = CrazyTowerDatabaseHelper.Instance.GetTotalEventCount();
		// Refuses only when the database total is above MAX_EVENT.
		if(count > MAX_EVENT)
		{
			return 0;
		}

		// 床の数
		int floorCount = FloorManager.FloorCount;
		
		// 床番号(開始床)：1~最上階
		int floor = UnityEngine.Random.Range(1, floorCount);
		floor += 10;
		
		// 開始床からイベント開始
		FloorController ctrl = FloorManager.GetFloorController(floor);
		if(ctrl != null) {
			// A positive return is treated as success by StartEventCoroutine.
			return ctrl.GeneratingEvent();
		}
		return 0;
	}

	/// <summary>
	/// 起動時のイベントをすべて再生する
	/// </summary>
	public void RestoreEventList(int dim)
	{	
		StartCoroutine(RestoreEventListCoroutine(dim));
	}
	
	public IEnumerator RestoreEventListCoroutine(int dim)
	{
		// 非同期処理がまだ終わってない
		while(AvatarManager.IsLoading)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		// 店を作ってない場合は何もしない
		if(AvatarManager.assetObject == null)
		{
			yield break;
		}

		// データベースのイベント管理テーブルから復元用のイベント情報を取得する
		List < EventData > eventDataList = CrazyTowerDatabaseHelper.Instance.SelectEventData(dim);
		
		for(int i = 0; i < eventDataList.Count; i++)
		{
			// 指定された床に行ってイベント再生
			FloorController floorCtrl = FloorManager.GetFloorController( eventDataList[i].FloorSeq  + 10);
			
			if (floorCtrl != null)
			{
				// EventDataから指定されたイベントのプレファブを呼び出して
				// 生成したイベントに対してeventData[i].IDをメンバに代入しておき
				// 発動条件成立時に現在プレイ中のイベントを終了する
				int eventfloor = floorCtrl.PlayEvent(eventDataList[i].ID);
				// Only events that actually played are counted.
				if(eventfloor > 0)
				{
					eventCount++;
				}
			}
		}
		if(TutorialManager.IsFinishBusinessTutorial() && Instance != null)
		{
			// ここから復活専用
			Instance.StartTime = CrazyTowerDatabaseHelper.Instance.SelectNextEventTime();
			System.TimeSpan lapTime = Instance.StartTime - DateTime.Now;
			if((int)lapTime.TotalSeconds < 0)
			{
				// Same catch-up as Update, using the next start time stored in the database.
				int count = (int)-lapTime.TotalSeconds/GameParameter.Instance.EventLotterySecond + 1;
				for (int i = 0; (i < System.Math.Abs(count) && eventCount < MAX_EVENT); i++)
				{
					Instance.StartEvent();
				}
			}
		}
	}
	
	/// <summary>
	/// イベント開始
	/// </summary>
	public void StartEvent()
	{
		StartCoroutine("StartEventCoroutine");
	}

	IEnumerator StartEventCoroutine()
	{
		// 非同期処理がまだ終わってない
		while(AvatarManager.IsLoading)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		// 店を作ってない場合は何もしない
		if(AvatarManager.assetObject == null)
		{
			yield break;
		}
		
		// フロアが抽選されて、イベントをスタート出来た場合
		int floor = EventLottery();
		if(floor > 0)
		{
			// イベントを発生したことを音で知らせる
			BriterenSoundManager.playSe(seEvent, 1.0f, 1, false, 1);
			
			// イベントの開始時間をリセットさせる
			isSetTime = false;
			// イベントが始まったので、同時に起動できるイベント数をカウント
			eventCount++;
		}
		else{
			SetEventStartTime();
		}
		yield return null;	// dummy
	}
	
	public void EndEvent(int floor)
	{
		// イベントが終わったので、同時に起動できるイベント数を減らす
		EventManager.eventCount--;
	}
	
	public void ResetCount()
	{
		EventManager.eventCount = 0;
	}
}

/*
 * Holds one floor's identity, type, industry, level, participant count and state. Setup resets
 * these fields. Residential and commercial floors then start a build timer taken from
 * GenerateFloorLibrary. A monster-room type instead starts building with an end time of now. The
 * state checks all read floorState, and Normal and SetEvent change it. The virtual members supply
 * defaults that subclasses override: no upgrade, zero upgrade jewels, and a participant count as
 * the next order.
 */
using UnityEngine;
using System;

// フロアデータ (入口・空きフロア・ペット部屋はこのまま、住居は ResidentialFloorData、商業は CommercialFloorData)
public class FloorData
{
	// 商品の状態 (CommercialFloorData.ItemStatus)
	public const int FLOORITEM_NONE = 0;
	public const int FLOORITEM_DELIVERING = 1;
	public const int FLOORITEM_FINISH_DELIVERING = 2;
	public const int FLOORITEM_ONSALE = 3;

	// フロア種別 (FloorType)
	protected const int TYPE_RESIDENTIAL = 1;
	protected const int TYPE_COMMERCIAL = 2;
	protected const int TYPE_MONSTER_ROOM = 4;

	// フロア状態 (FloorState)
	protected const int STATE_NORMAL = 0;
	protected const int STATE_BUILDING = 1;
	protected const int STATE_EVENT = 3;
	protected const int STATE_EMPTY = 4;

	protected int floorNo;
	protected string floorId = string.Empty;
	protected int floorType;
	protected int industryType = -1;
	protected int participantNumber;
	protected string floorName = string.Empty;
	protected int level = 1;
	protected int floorState = STATE_NORMAL;
	protected string eventId = string.Empty;
	private int dispFloor = -1;

	// 建築終了時刻
	public DateTime buildEndTime;

	// フロアのキー (FloorManager.FloorDataList, AvatarData.WorkFloor)
	public int Floor
	{
		get { return FloorManager.BaseFloor + floorNo; }
	}
	public int FloorNo
	{
		get { return floorNo; }
		set { floorNo = value; }
	}
	// ShopTable のID
	public string FloorId
	{
		get { return floorId; }
		set { floorId = value; }
	}
	public int FloorType
	{
		get { return floorType; }
		set { floorType = value; }
	}
	// 0:住居 1:フード 2:エンタメ 3:サービス 4:リテール -1:なし
	public int IndustryType
	{
		get { return industryType; }
		set { industryType = value; }
	}
	public int ParticipantNumber
	{
		get { return participantNumber; }
		set { participantNumber = value; }
	}
	public int Level
	{
		get { return level; }
		set { level = value; }
	}
	public int FloorState
	{
		get { return floorState; }
		set { floorState = value; }
	}
	// オーナー(プレイヤー)の部屋は新しい住人の入居先にしない
	public bool IsOwnerRoom { get; set; }
	// 画面表示フロア番号 (-1で未設定)
	public int DispFloor
	{
		get { return dispFloor; }
		set { dispFloor = value; }
	}

	// 住居・商業は建築中から、ペット部屋は未開放(建築中扱い)から始まる
	public virtual void Setup(int _floorNo, string _id, int _floorType, int _industryType, string _name)
	{
		floorNo = _floorNo;
		floorId = _id;
		floorType = _floorType;
		industryType = _industryType;
		floorName = _name;
		level = 1;
		participantNumber = 0;
		eventId = string.Empty;
		floorState = STATE_NORMAL;
		if (_floorType == TYPE_RESIDENTIAL || _floorType == TYPE_COMMERCIAL)
		{
			// Passes the floor's own number as the GenerateFloorLibrary key.
			SetBuildTime(_floorNo);
		}
		else if (_floorType == TYPE_MONSTER_ROOM)
		{
			floorState = STATE_BUILDING;
			// With the end time at now, CalcQuickBuildJewel already returns 0 for this floor.
			buildEndTime = DateTime.Now;
		}
	}

	// 建築中にする. 建築時間は塔のフロア数 floor の GenerateFloorTable の時間(分)
	public void SetBuildTime(int floor)
	{
		floorState = STATE_BUILDING;
		GenerateFloorData data = GenerateFloorLibrary.GetData(floor);
		// A missing table row adds zero minutes, so the build ends at once.
		buildEndTime = DateTime.Now.AddMinutes(data != null ? data.buildTime : 0);
	}

	public bool IsResidential()
	{
		return floorType == TYPE_RESIDENTIAL;
	}
	public bool IsCommercial()
	{
		return floorType == TYPE_COMMERCIAL;
	}
	public bool IsNormal()
	{
		return floorState == STATE_NORMAL;
	}
	public bool IsBuilding()
	{
		return floorState == STATE_BUILDING;
	}
	public bool IsEvent()
	{
		return floorState == STATE_EVENT;
	}
	public bool IsEmpty()
	{
		return floorState == STATE_EMPTY;
	}
	// 住人・店員が所属できる状態か
	public bool IsBelong()
	{
		// An event floor still counts, because only building and empty floors are excluded.
		return !IsBuilding() && !IsEmpty();
	}

	public void Normal()
	{
		floorState = STATE_NORMAL;
		eventId = string.Empty;
	}
	public void SetEvent(string id)
	{
		floorState = STATE_EVENT;
		eventId = id;
	}

	// 即時建築に必要な宝石: 建築終了までの残り時間(分, 切り上げ)の Constants.JewelValue.DeliverlyTime 分ごとに1個 (切り上げ).
	// FloorController.QuickBuilding は建築を終えてから払うので、状態ではなく終了時刻だけで決める
	public int CalcQuickBuildJewel()
	{
		TimeSpan span = buildEndTime - DateTime.Now;
		if (span <= TimeSpan.Zero)
		{
			// Once the end time has passed the price is 0, whatever the state is.
			return 0;
		}
		// Partial minutes round up, e.g. 90 seconds left is 1.5 minutes and counts as 2.
		int minutes = (int)Math.Ceiling(span.TotalMinutes);
		return Mathf.CeilToInt(minutes / Constants.JewelValue.DeliverlyTime);
	}

	public virtual int GetEmptyOrder()
	{
		// The base class gives the next free order as the current participant count.
		return participantNumber;
	}
	public virtual bool IsUpgrade()
	{
		return false;
	}
	public virtual int Upgrade()
	{
		return level;
	}
	public virtual int CalcNeedUpgradeJewel()
	{
		return 0;
	}
}

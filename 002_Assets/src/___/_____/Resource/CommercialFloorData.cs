/*
 * Adds four item slots to FloorData. Each slot holds a clerk's avatar ID, a remaining sale count,
 * a FLOORITEM_ status and a time. A slot goes from NONE through DELIVERING (SetupDelivering, where
 * StartTime is the delivery end) and FINISH_DELIVERING to ONSALE (SetupSale, where StartTime
 * becomes now). Callers drive each of these steps. AddWorkList fills only the first three clerk
 * slots, and RemoveWorkList shifts later clerks down. Setup runs the base setup and then clears
 * every slot.
 */
using UnityEngine;
using System;

// 商業フロアデータ: 商品4つ (3つ目までは店員ごと、4つ目はクレイジーメニュー) の入荷・販売状態と店員
public class CommercialFloorData : FloorData
{
	private const int ItemNum = 4;
	private const int MaxWorkNum = 3;

	// クイック販売1宝石あたりの残り販売数
	private const float QuickSaleGoodsPerJewel = 10.0f;

	// 店員のアバターID (空文字で不在)
	public string[] WorkList = new string[ItemNum];
	// 残り販売数
	public int[] Sales = new int[ItemNum];
	// FLOORITEM_*
	public int[] ItemStatus = new int[ItemNum];
	// 入荷中は入荷終了時刻、販売中は販売開始時刻
	public DateTime[] StartTime = new DateTime[ItemNum];

	public bool IsSellQuick { get; set; }
	public float SellQuickTime { get; set; }

	public CommercialFloorData()
	{
		for (int i = 0; i < ItemNum; i++)
		{
			WorkList[i] = string.Empty;
		}
	}

	public override void Setup(int _floorNo, string _id, int _floorType, int _industryType, string _name)
	{
		base.Setup(_floorNo, _id, _floorType, _industryType, _name);
		for (int i = 0; i < ItemNum; i++)
		{
			WorkList[i] = string.Empty;
			Sales[i] = 0;
			ItemStatus[i] = FLOORITEM_NONE;
			StartTime[i] = DateTime.MinValue;
		}
		IsSellQuick = false;
		SellQuickTime = 0.0f;
	}

	public bool IsSetClerk(int index)
	{
		return !string.IsNullOrEmpty(WorkList[index]);
	}
	public bool IsDelivering(int index)
	{
		return ItemStatus[index] == FLOORITEM_DELIVERING;
	}
	public bool IsFinishDelivering(int index)
	{
		return ItemStatus[index] == FLOORITEM_FINISH_DELIVERING;
	}
	public bool IsOnSale(int index)
	{
		return ItemStatus[index] == FLOORITEM_ONSALE;
	}

	// 店員がいるのに何もしていない商品がある
	public bool InPreparation()
	{
		if (IsBuilding())
		{
			return false;
		}
		for (int i = 0; i < ItemNum; i++)
		{
			if (IsSetClerk(i) && ItemStatus[i] == FLOORITEM_NONE)
			{
				return true;
			}
		}
		return false;
	}

	// 入荷時間(秒)
	public int GetTimeSecond(int index)
	{
		return ShopLibrary.GetData(floorId).GetTimeSecond(index, level);
	}

	// 入荷開始: 販売数は商品の基礎数(レベル補正込み)×入荷率
	public void SetupDelivering(int index, DateTime endTime, float stockRate)
	{
		ItemStatus[index] = FLOORITEM_DELIVERING;
		StartTime[index] = endTime;
		// The product is truncated, e.g. a cost of 120 at stockRate 0.75 gives 90 sales, and at
		// 0.33 gives 39 (39.6 cut down).
		Sales[index] = (int)(ShopLibrary.GetData(floorId).GetCost(index, level) * stockRate);
	}
	public void SetupFinishDelivering(int index)
	{
		ItemStatus[index] = FLOORITEM_FINISH_DELIVERING;
	}
	public void SetupSale(int index)
	{
		ItemStatus[index] = FLOORITEM_ONSALE;
		StartTime[index] = DateTime.Now;
	}

	// 残り販売数 QuickSaleGoodsPerJewel 個ごとに宝石1個 (切り上げ)
	public int CalcQuickSaleJewel(int index)
	{
		if (!IsOnSale(index) || Sales[index] <= 0)
		{
			return 0;
		}
		// Float division before rounding up, e.g. 25 left gives 2.5 and so 3 jewels, and 10 left
		// gives exactly 1.
		return Mathf.CeilToInt(Sales[index] / QuickSaleGoodsPerJewel);
	}

	public void QuickSelling(float time)
	{
		IsSellQuick = true;
		SellQuickTime = time;
	}

	public bool AddWorkList(int index, string avatarId)
	{
		// Only indices 0 to 2 take a clerk; the fourth slot never gets one here.
		if (index < 0 || index >= MaxWorkNum)
		{
			Debug.LogError(string.Format("Work Over {0:D}/{1:D}", index, MaxWorkNum));
			return false;
		}
		WorkList[index] = avatarId;
		participantNumber++;
		return true;
	}

	// 店員を外して詰める
	public bool RemoveWorkList(string avatarId)
	{
		int index = Array.IndexOf(WorkList, avatarId);
		if (string.IsNullOrEmpty(avatarId) || index < 0)
		{
			return false;
		}
		// Every later slot moves down one, e.g. clerks A, B, C, empty become B, C, empty, empty
		// when A is removed.
		for (int i = index; i < ItemNum - 1; i++)
		{
			WorkList[i] = WorkList[i + 1];
		}
		WorkList[ItemNum - 1] = string.Empty;
		participantNumber--;
		return true;
	}

	public override int GetEmptyOrder()
	{
		for (int i = 0; i < MaxWorkNum; i++)
		{
			if (!IsSetClerk(i))
			{
				return i;
			}
		}
		// Returning MaxWorkNum (3) means all clerk slots are taken.
		return MaxWorkNum;
	}

	public override bool IsUpgrade()
	{
		return level < GameParameter.CommercialFloorMaxLevel;
	}
	public override int Upgrade()
	{
		// At the maximum level the level stays put and that level is returned.
		level = Mathf.Min(level + 1, GameParameter.CommercialFloorMaxLevel);
		return level;
	}
	// GameParameter.FloorUpgradeJewel[現在レベル-1] (表が無ければ0)
	public override int CalcNeedUpgradeJewel()
	{
		int[] jewels = (GameParameter.Instance != null) ? GameParameter.Instance.FloorUpgradeJewel : null;
		if (jewels == null || jewels.Length == 0)
		{
			return 0;
		}
		// Level 1 reads index 0; a level past the table's end reads its last entry, and level 0 or
		// below also reads index 0.
		return jewels[Mathf.Clamp(level - 1, 0, jewels.Length - 1)];
	}
}

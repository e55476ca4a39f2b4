/*
 * Loads GenerateFloorTable into a static dictionary keyed by floor count and answers per-floor
 * questions from it; the helpers give null or 0 for a floor with no row.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// 塔のフロア数 (入口を含む FloorManager.FloorCount) ごとのデータ: 次のフロアの建築費・建築時間、塔のランク、建築ボーナス宝石、来客間隔
public class GenerateFloorData
{
	public int floor;
	public int rank;
	public int coin;
	public int jewel;
	public float visitorFrequency;
	public int buildTime;	// 分
}

public class GenerateFloorLibrary : MonoBehaviour
{
	public static Dictionary<int, GenerateFloorData> dataList = new Dictionary<int, GenerateFloorData>();

	public void Load()
	{
		Hashtable table = BriterenDataTableManager.Instance.GetTable("GenerateFloorTable");
		foreach (Hashtable record in table.Values)
		{
			GenerateFloorData data = new GenerateFloorData();
			// The floor number is parsed from the id's text, whether stored as number or text, and
			// a repeated floor makes Add throw.
			data.floor = int.Parse(record["mID"].ToString());
			data.rank = (int)record["mRank"];
			data.coin = (int)record["mCoin"];
			data.jewel = (int)record["mJewel"];
			data.visitorFrequency = Convert.ToSingle(record["mVisitorFrequency"]);
			data.buildTime = (int)record["mTime"];
			dataList.Add(data.floor, data);
		}
	}

	public static GenerateFloorData GetData(int floor)
	{
		if (dataList.ContainsKey(floor))
		{
			return dataList[floor];
		}
		return null;
	}

	public static int GetTowerRank(int floor)
	{
		GenerateFloorData data = GetData(floor);
		return (data != null) ? data.rank : 0;
	}

	public static int GetBonusJewel(int floor)
	{
		GenerateFloorData data = GetData(floor);
		return (data != null) ? data.jewel : 0;
	}

	// ランクが上がる次のフロア数 (無ければ0)
	public static int GetNextTowerRankFloor(int floor)
	{
		int rank = GetTowerRank(floor);
		int next = 0;
		// Scans every row for the smallest floor above this one with a higher rank: with rows 10
		// rank 1, 20 rank 2 and 30 rank 3, floor 10 gives 20. A floor with no row has rank 0, so
		// any higher row with a rank above 0 qualifies.
		foreach (GenerateFloorData data in dataList.Values)
		{
			if (data.floor > floor && data.rank > rank && (next == 0 || data.floor < next))
			{
				next = data.floor;
			}
		}
		return next;
	}
}

/*
 * Holds one player's progress in a tower: the number of floors cleared, a seed and a list of next
 * floor names. New resets only the count and the seed, so nextfloors starts null.
 */
using System;
using UnityEngine;


public struct RaidTowerIndividualRecord {
	// 次の階層 階層数 次続きから開始すればいい
	public int nextFloorNumber;
	public int randomSeed;

	/// <summary>
	/// Not set by Renew or New; callers must assign it before reading it.
	/// </summary>
	public string[]	nextfloors;		//次の階層の一覧


	public bool HasContinue() {
		return ( 0 < nextFloorNumber );
	}

	public int GetNextFloor() {
		return (nextFloorNumber + 1);
	}

	// クリアした階層を取得する
	public int GetClearedFloor() {
		return nextFloorNumber;
	}

	public void Renew() {
		nextFloorNumber = 0;
		randomSeed = DateTime.Now.Millisecond;
	}

	public static RaidTowerIndividualRecord New
	{
		get {
			RaidTowerIndividualRecord record = new RaidTowerIndividualRecord();
			record.Renew();
			return record;
		}
	}
}

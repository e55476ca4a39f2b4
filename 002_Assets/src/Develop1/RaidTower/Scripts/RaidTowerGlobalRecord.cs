/*
 * Holds a tower's shared progress: unlock and clear flags, the number of floors cleared so far and
 * a seed, with New giving a reset record that is locked and not cleared.
 */
using System;
using UnityEngine;


public struct RaidTowerGlobalRecord {
	public bool unlocked;
	public bool cleared;
	// 次の階層 階層数 次続きから開始すればいい
	public int nextFloorNumber;
	public int randomSeed;


	public bool HasContinue() {
		return ( 0 < nextFloorNumber );
	}

	public int GetNextFloor() {
		// The stored number counts cleared floors, so with 3 cleared the next floor is 4.
		return (nextFloorNumber + 1);
	}

	// クリアした階層を取得する
	public int GetClearedFloor() {
		return nextFloorNumber;
	}

	public void Renew() {
		nextFloorNumber = 0;
		// Only the millisecond part of the clock is used, so the seed is one of 1000 values, 0 to
		// 999.
		randomSeed = DateTime.Now.Millisecond;
	}

	public static RaidTowerGlobalRecord New
	{
		get {
			RaidTowerGlobalRecord record = new RaidTowerGlobalRecord();
			record.Renew();
			// 各自のプレイヤー用データ作成
			record.cleared = false;
			record.unlocked = false;
			return record;
		}
	}

}

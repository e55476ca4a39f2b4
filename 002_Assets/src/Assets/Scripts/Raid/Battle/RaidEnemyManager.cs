/*
 * Keeps a fixed-size pool of enemy avatar objects for a raid battle and hands them out in battle
 * order. Awake builds the pool once, giving each entry an avatar object with a RaidEnemyController
 * and a life gauge, then Initialize deactivates every entry and empties EnemyList. CreateEnemy
 * takes the first inactive entry, activates it, appends it to EnemyList and sets it up from
 * PetEnemyLibrary data; DestroyEnemy removes and deactivates it. An entry's active flag marks it
 * free, and EnemyList order is the order the lookup methods count from the front.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RaidEnemyManager : MonoBehaviour 
{
	public delegate void Callback(RaidEnemyController enemy);

	/// <summary>
	/// Awake keeps only the first instance; Instance creates one on demand if none exists yet.
	/// </summary>
	private static RaidEnemyManager self;

	/// <summary>
	/// Size is fixed by Constants.Raid.EnemyNumMax; an entry stays null if avatar creation failed,
	/// so the loops over the pool skip nulls.
	/// </summary>
	private RaidEnemyController[] enemyPool = new RaidEnemyController[Constants.Raid.EnemyNumMax];
	/// <summary>
	/// Enemies currently in battle, in order; index 0 is the front enemy.
	/// </summary>
	public List<RaidEnemyController> EnemyList = new List<RaidEnemyController>();

	private void Awake()
	{
		if(null == self) {
			self = this;
		}

		for(int i = 0; i < enemyPool.Length; i++) {
			RaidEnemyController ctrl = this.CreateEnemyObject();
			enemyPool[i] = ctrl;
		}

		// Runs after the pool is filled so every new object starts inactive and therefore free.
		this.Initialize();
	}

	public void Initialize()
	{
		foreach(RaidEnemyController elem in enemyPool) {
			if(null == elem) {
				continue;
			}
			elem.enemyWork.Initialize();
			elem.gameObject.SetActiveRecursively(false);
		}

		this.EnemyList.Clear();
	}

	public void ForEachEnemy(Callback func)
	{
		if(null != func) {
			foreach(RaidEnemyController ctrl in this.EnemyList) {
				func(ctrl);
			}
		}
	}

	private void RegistEnemy(RaidEnemyController ctrl) {
		this.EnemyList.Add(ctrl);
		ctrl.gameObject.SetActiveRecursively(true);
	}

	private void RemoveEnemy(RaidEnemyController ctrl) {
		this.EnemyList.Remove(ctrl);
		ctrl.gameObject.SetActiveRecursively(false);
	}

	private RaidEnemyController CreateEnemyObject() {
		GameObject myObject = AvatarManager.CreateAvatarObject(false);
		if(null == myObject) {
			return null;
		}
		RaidEnemyController enemyController = myObject.AddComponent<RaidEnemyController>();
		this.AddLifeGauge(enemyController);
		return enemyController;
	}

	private void AddLifeGauge(RaidEnemyController enemy) {
		if(enemy != null) {
			GameObject gaugeObject = Instantiate(Resources.Load("UIRes/Raid/EnemyLifeGauge", typeof(GameObject))) as GameObject;
			if(gaugeObject != null) {
				UIEnemyLifeGauge gauge = gaugeObject.GetComponent<UIEnemyLifeGauge>();
				enemy.AddLifeGauge(gauge);
			}
		}
	}

	private static int createdNum = 0;

	private RaidEnemyController FindFreeEnemy() {
		foreach(RaidEnemyController elem in enemyPool) {
			if(null != elem) {
				// Inactive means free, which holds because RegistEnemy and RemoveEnemy toggle the
				// active flag together with list membership.
				if(false == elem.gameObject.active) {
					return elem;
				}
			}
		}
		return null;
	}

	private int CountFreeEnemy() {
		int k = 0;
		foreach(RaidEnemyController elem in enemyPool) {
			if(null != elem) {
				if(false == elem.gameObject.active) {
					k++;
				}
			}
		}
		return k;
	}

	public RaidEnemyController CreateEnemy(string petEnemyId) {
		RaidEnemyController ctrl = FindFreeEnemy();
		// Returns null when all pool entries are in use.
		if(null == ctrl) {
			return null;
		}

		//アバター取得
		AvatarController av = ctrl.GetAvatarController();
		if(null == av) {
			return null;
		}

		PetEnemyData data = PetEnemyLibrary.GetData(petEnemyId);

		// Activation and list entry happen before the avatar and controller are set up from the
		// data.
		this.RegistEnemy(ctrl);

		av.SetRaidEnemy(data);
		ctrl.InitSetting(data);

		return ctrl;
	}
	public void DestroyEnemy(RaidEnemyController ctrl) {
		this.RemoveEnemy(ctrl);
	}

	public int GetOrder(RaidEnemyController ctrl) {
		// FindIndex yields -1 when ctrl is not in the list.
		return this.EnemyList.FindIndex(c => ctrl == c);
	}

	/// <summary>
	/// Counts only living enemies ahead of enemy_; with the list [A dead, B alive, C], C gets order
	/// 1.
	/// </summary>
	public int GetOrderAlive(RaidEnemyController enemy_) {
		int order = 0;
		List<RaidEnemyController> enemyList = this.EnemyList;
		foreach(RaidEnemyController elem in enemyList) {
			if(elem == enemy_) {
				return order;
			}
			if(false == elem.IsDeath) {
				order++;
			}
		}

		//ここには到達しないはず
		UnityEngine.Debug.LogError("Enemy not found.");
		return 0;
	}

	public int EnemyCount {
		get {
			return this.EnemyList.Count;
		}
	}

	public bool IsEnemyFull() {
		return this.EnemyList.Count == Constants.Raid.EnemyNumMax;
	}

	public RaidEnemyController GetEnemy(int order) {
		// An order past the end returns null rather than throwing.
		if(this.EnemyList.Count <= order) {
			return null;
		}
		return this.EnemyList[order];
	}

	public GameObject GetEnemyObject(int order) {
		RaidEnemyController en = GetEnemy(order);
		if(null == en) {
			return null;
		}
		return en.gameObject;
	}

	public RaidEnemyController GetFrontEnemy() {
		return GetEnemy(0);
	}

	public RaidEnemyController GetFrontEnemyAlive() {
		foreach(var enemy in this.EnemyList) {
			if(false == enemy.IsDeath) {
				return enemy;
			}
		}
		return null;
	}

	public RaidEnemyController GetLastEnemy() {
		int count = this.EnemyList.Count;
		if(0 == count) {
			return null;
		}
		return this.EnemyList[count-1];
	}

	/// <summary>
	/// 引数enemy_より手前にいる敵を取得する。
	/// 引数filterによって条件指定する。
	/// filterがnullの場合、条件は無視され、指定のenemy_が存在すれば、その直前にいる敵を返す。
	/// </summary>
	public RaidEnemyController GetFrontEnemy(RaidEnemyController enemy_, Func<RaidEnemyController, bool> filter = null) {
		if(enemy_ == null) {
			return null;
		}

		// front ends as the last enemy before enemy_ that passes the filter; with [A, B dead, C]
		// and an alive filter, C gets A. It stays null when nothing passes.
		RaidEnemyController front = null;
		var enemyList = this.EnemyList;
		foreach(RaidEnemyController elem in enemyList) {
			if(elem == enemy_) {
				return front;
			}
			if(null != filter) {
				if(filter(elem)) {
					front = elem;
				}
			}
			else {
				front = elem;
			}
		}
		// Reached only when enemy_ is not in the list.
		return null;
	}


	public RaidEnemyController GetFrontEnemyAlive(RaidEnemyController enemy_) {
		return GetFrontEnemy(enemy_,
			delegate(RaidEnemyController enemy) {
				return enemy.IsDeath == false;
			});
	}


	public static RaidEnemyManager Instance {
		get {
			if(self == null) {
				GameObject myObject = new GameObject("RaidEnemyManager");
				// AddComponent runs Awake on the new manager, which builds its pool.
				self = myObject.AddComponent<RaidEnemyManager>();
			}
			return self;
		}
	}

	public static string GenerateUniqueID() {
		// The counter is static and shared by all managers; the first call returns "Enemy0", the
		// next "Enemy1".
		return "Enemy" + (createdNum++);
	}
}

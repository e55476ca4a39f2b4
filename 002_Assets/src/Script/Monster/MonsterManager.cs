/*
 * Keeps a static registry of monster and egg controllers keyed by floor id, and creates, places
 * and removes their objects. Egg prefabs come from an asset bundle through BriterenPatchManager
 * inside coroutines that poll each frame until the load finishes. Monsters are built synchronously
 * as new GameObjects with a MonsterController added. Restore rebuilds saved entries from the
 * database helper, and LoadAssetBundle preloads the bundle names that CreatePathList builds and
 * that OnDestroy releases. Because the registry is static, it outlives a single manager until
 * OnDestroy or Clear empties it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;

public class MonsterManager : MonoBehaviour {
	/// <summary>
	/// Bundle names filled by CreatePathList and read by LoadAssetBundle, ChashCheck and the
	/// release loop in OnDestroy.
	/// </summary>
	private List<string> pathList = new List<string>();
	private static MonsterManager self = null;
	/// <summary>
	/// Shared by all static helpers and holding one controller per floor id; eggs are stored here
	/// too, so MonsterEggController must be assignable to MonsterController.
	/// </summary>
	public static Dictionary<int, MonsterController> gameObjectList = new Dictionary<int, MonsterController>();
	private static Object mEggObject = null;
	private static Object mFecesObject = null;

	/// <summary>
	/// Lazily creates a GameObject carrying the manager on first access; OnDestroy resets the
	/// field, so the next access makes a new one.
	/// </summary>
	public static MonsterManager Instance {
		get {
			if(self == null) {
				GameObject go = new GameObject("MonsterManager");
				if(go != null) {
					self = go.AddComponent<MonsterManager>();
				}
			}
			return self;
		}
	}
	public bool IsAssetBundleLoading{ get; set; }
	public bool IsAssetBundleComplete{ get; set; }

	public static int Count {
		get {
			return gameObjectList.Count;
		}
	}
	
	public bool IsLoading { get; set; }
	
	void Awake() {
	}

	/// <summary>
	/// Empties the static registry without destroying its objects, then releases the bundles named
	/// in pathList only when the patch manager instance is available.
	/// </summary>
	void OnDestroy() {
		gameObjectList.Clear();
		self = null;
		if( BriterenPatchManager.Instance != null ) {
			foreach( string path in pathList ) {
				BriterenPatchManager.Instance.ReleaseAssetBundleObject( null, path );
				BriterenPatchManager.Instance.ReleaseAssetBundleObject( null, path );
			}
			pathList.Clear();
		}
	}
	
	public static bool IsExist(int floorId) {
		return gameObjectList.ContainsKey(floorId);
	}
	
	/// <summary>
	/// Logs the floor id and returns null when the floor has no entry.
	/// </summary>
	public static MonsterController GetMonster(int floorId) {
		if(gameObjectList.ContainsKey(floorId)) {
			return gameObjectList[floorId];
		}
		ZDLogger.DebugLog("Missing Monster: " + floorId, ZDLogger.ELog.eNormal);
		return null;
	}

	/// <summary>
	/// Creates a new egg from egg data and keeps IsLoading true for the whole run; the instance is
	/// passed to methodName on src through SendMessage, and nothing is sent if loading or
	/// instantiation fails.
	/// </summary>
	public IEnumerator CreateEgg(int floorId, MonsterEggData eggData, GameObject src, string methodName) {
		IsLoading = true;
		
		// An occupied floor is left untouched: the coroutine logs, clears IsLoading and ends
		// without loading anything.
		if(gameObjectList.ContainsKey(floorId) == true) {
			ZDLogger.DebugLog("CreateObject: " + floorId + " " + eggData.ID, ZDLogger.ELog.eNormal);
			IsLoading = false;
			yield break;
		}

		string path = "P_EggResorce:" + eggData.PrefabName;
		BriterenPatchManager.Instance.LoadAssetBundleObject( this.gameObject, path, false, true );
		// Polls once per frame until the bundle request finishes, then checks the result code
		// before fetching the asset.
		while( !BriterenPatchManager.Instance.IsDoneAssetBundleObject( path ) ) {
			yield return new WaitForEndOfFrame();
		}
		BriterenPatchManager.ResultCode resultCode = BriterenPatchManager.Instance.CheckAssetBundleObject( path );
		GameObject obj = null;
		if( resultCode == BriterenPatchManager.ResultCode.Success ) {
			GameObject assetObject = BriterenPatchManager.Instance.GetAssetBundleObject( this.gameObject, path ) as GameObject;
			if( assetObject != null ) {
				obj = Object.Instantiate(assetObject) as GameObject;
			}
		}

		if (obj != null) {
			MonsterEggController egg = obj.GetComponent<MonsterEggController>();
			if(egg != null) {
				egg.Init(floorId, eggData.ID, false);
				// The new egg's status is written to the database for this floor right after Init.
				CrazyTowerDatabaseHelper.Instance.UpdateMonsterStatus(egg.Status, floorId, false, false);
			}
			gameObjectList.Add(floorId, egg);
			PlacementFloor(floorId, obj, true);
			src.SendMessage(methodName, obj);
		}
		
		IsLoading = false;
	}

	/// <summary>
	/// Rebuilds a saved egg from a stored status; unlike the other overload, it overwrites an
	/// existing entry for the floor and sends no callback.
	/// </summary>
	public IEnumerator CreateEgg(int floorId, MonsterStatus stat) {
		if (floorId < 0 || stat.id < 0) {
			yield break;
		}
		
		// The egg data is looked up with the status's eggId as a string key, and an unknown id
		// ends the coroutine.
		MonsterEggData data = MonsterEggLibrary.GetData(stat.eggId.ToString());
		if(data == null)
			yield break;

		string path = "P_EggResorce:" + data.PrefabName;
		BriterenPatchManager.Instance.LoadAssetBundleObject( this.gameObject, path, false, true );
		while( !BriterenPatchManager.Instance.IsDoneAssetBundleObject( path ) ) {
			yield return new WaitForEndOfFrame();
		}
		BriterenPatchManager.ResultCode resultCode = BriterenPatchManager.Instance.CheckAssetBundleObject( path );
		GameObject obj = null;
		if( resultCode == BriterenPatchManager.ResultCode.Success ) {
			GameObject assetObject = BriterenPatchManager.Instance.GetAssetBundleObject( this.gameObject, path ) as GameObject;
			if( assetObject != null ) {
				obj = Object.Instantiate(assetObject) as GameObject;
			}
		}

		if (obj != null) {
			MonsterEggController egg = obj.GetComponent<MonsterEggController>();
			if(egg != null) {
				egg.Init(floorId, stat);
			}
			if(gameObjectList.ContainsKey(floorId) == true) {
				gameObjectList[floorId] = egg;
			} else {
				gameObjectList.Add(floorId, egg);
			}
			PlacementFloor(floorId, obj, true);
		}
	}
	
	/// <summary>
	/// Builds a standalone monster that is neither registered nor placed on a floor;
	/// whenModelLoaded is handed to Init.
	/// </summary>
	public static MonsterController CreateMonster(int dataId, System.Action whenModelLoaded = null) {
		ZDLogger.DebugLog(string.Format("CreateMonster: DataID {0:D}", dataId), ZDLogger.ELog.eNormal);
		if (dataId < 0) {
			return null;
		}
		
		GameObject obj = new GameObject("PetMonster");
		if(obj != null) {
			MonsterController ctrl = obj.AddComponent<MonsterController>();
			if(ctrl != null) {
				ctrl.Init(dataId, whenModelLoaded);
			}
			return ctrl;
		}
		return null;
	}
	
	/// <summary>
	/// Creates a fresh monster on a floor, saves its status to the database, then registers it
	/// (replacing any previous entry) and places it.
	/// </summary>
	public static GameObject CreateMonster(int floorId, int dataId, bool eclosion = false) {
		ZDLogger.DebugLog(string.Format("CreateMonster: FloodID {0:D}, DataID {1:D}", floorId, dataId), ZDLogger.ELog.eNormal);
		if (floorId < 0 || dataId < 0) {
			return null;
		}

		GameObject obj = new GameObject("PetMonster");
		if(obj != null) {
			MonsterController ctrl = obj.AddComponent<MonsterController>();
			if(ctrl != null) {
				ctrl.Init(floorId, dataId, eclosion);
				// For these two data ids the three skill slots are set before the status is saved:
				// fixed ids for one, and the library's default skills for the other.
				if(dataId == 23) {
					ctrl.Status.skillIds[0] = 183;
					ctrl.Status.skillIds[1] = 76;
					ctrl.Status.skillIds[2] = 126;
				} else if(dataId == 0) {
					for(int i=0; i<3; ++i) {
						ctrl.Status.skillIds[i] = MonsterLibrary.GetData(dataId).skillIds[i];
					}
				}
				CrazyTowerDatabaseHelper.Instance.UpdateMonsterStatus(ctrl.Status, floorId, false, true);
			}

			if(gameObjectList.ContainsKey(floorId) == true) {
				gameObjectList[floorId] = ctrl;
			} else {
				gameObjectList.Add(floorId, ctrl);
			}
			PlacementFloor(floorId, obj);

			return obj;
		}
		return null;
	}

	/// <summary>
	/// Restores a monster from a saved status, unlocking its id first.
	/// </summary>
	public static GameObject CreateMonster(int floorId, MonsterStatus stat) {
		ZDLogger.DebugLog(string.Format("CreateMonster: FloodID {0:D}, Status DataID {1:D}", floorId, stat.id), ZDLogger.ELog.eNormal);
		if (floorId < 0 || stat.id < 0) {
			ZDLogger.DebugLog("Empty Data!", ZDLogger.ELog.eNormal);
			return null;
		}

		CrazyTowerDatabaseHelper.Instance.UnlockNewMonster(stat.id, false);

		GameObject obj = new GameObject("PetMonster");
		if(obj != null) {
			MonsterController ctrl = obj.AddComponent<MonsterController>();
			if(ctrl != null) {
				ctrl.Init(floorId, stat);
			}

			// Only a floor not yet in the registry counts as new; when the warning level reports
			// fewer than one monster, the pet room number is increased and the indicator is
			// flagged for update.
			if(gameObjectList.ContainsKey(floorId) == true) {
				gameObjectList[floorId] = ctrl;
			} else {
				gameObjectList.Add(floorId, ctrl);
				if(CopWarningLevel.Instance != null && CopWarningLevel.Instance.monsterCount < 1) {
					CrazyTowerDatabaseHelper.Instance.CountUpPetroomNumber();
					CopWarningLevel.Instance.isIndicatorUpdatable = true;
				}
			}
			PlacementFloor(floorId, obj);

			return obj;
		}
		return null;
	}
	
	public static void DeleteObject(int key) {
		if(gameObjectList.ContainsKey(key)) {
			// DestroyImmediate removes the object at once, unlike Clear, which uses Destroy and so
			// leaves objects alive until the end of the frame.
			GameObject obj = gameObjectList[key].gameObject;
			if (obj != null) {
				GameObject.DestroyImmediate(obj);
			}
			gameObjectList.Remove(key);
		}
	}
	
	public static void Clear() {
		foreach( MonsterController o in gameObjectList.Values) {
			if(null == o)
				continue;
			Object.Destroy(o.gameObject);
		}
		gameObjectList.Clear();
	}
	
	/// <summary>
	/// The explicit cast throws if the floor controller exists but is not a MonsterRoomController;
	/// a null controller leaves obj unparented.
	/// </summary>
	public static void PlacementFloor(int floorId, GameObject obj, bool isEgg = false) {
		MonsterRoomController mrCtrl = (MonsterRoomController)FloorManager.GetFloorController(floorId);
		if (mrCtrl != null) {
			obj.transform.parent = mrCtrl.FloorTransform;
			if(isEgg) {
				obj.transform.localPosition = new Vector3( 0.11f, 0.12f, -1f );
			} else {
				// Monsters sit further forward on lower floors: floorId 4 gives index 6 and z =
				// -1.8, while floorId 10 gives z = 0.
				int index = 10 - floorId;
				float back = -0.3f * index;
				obj.transform.localPosition = new Vector3( 0.1f, 0.12f, back );
			}
		}
	}

	// 託児所モンスター情報を復帰
	public void Restore(bool isFriendInstance = false) {
		// The database call fills floorList in the same order as the statuses, so index i pairs a
		// floor with its status.
		List<int> floorList = new List<int>();
		List<MonsterStatus> list = CrazyTowerDatabaseHelper.Instance.SelectMonsterStatusDataList(ref floorList, isFriendInstance);
		for(int i=0; i<list.Count; ++i) {
			// Eggs need the coroutine because their prefab comes from an asset bundle; monsters
			// are built synchronously.
			if(list[i].isEgg) {
				StartCoroutine(CreateEgg(floorList[i], list[i] ));
			} else {
				CreateMonster(floorList[i], list[i]);
			}
		}
	}
	
	public static GameObject CreateFeces(int index, Transform parent, Vector3 pos) {
		// The prefab is loaded from Resources on the first call and cached in the static field for
		// later calls.
		if(mFecesObject == null) {
			mFecesObject = Resources.Load("BreedingRes/Feces");
		}
		GameObject obj = (Object.Instantiate(mFecesObject) as GameObject);
		if (obj != null) {
			obj.name = "Feces" + index;
			obj.transform.parent = parent;
			obj.transform.localPosition = pos;
		}
		return obj;
	}

	public static void SaveMonster() {
		foreach(MonsterController mCtrl in gameObjectList.Values) {
			mCtrl.SaveMonster( );
		}
	}

	/// <summary>
	/// Adds one entry per library monster, named from its modelId with two digits (modelId 3 gives
	/// P_Monster03), plus the egg bundle.
	/// </summary>
	public void CreatePathList() {
		pathList.Clear( );
		for( int i = 0; i < MonsterLibrary.dataList.Count; ++i ) {
			string path = string.Format( "P_Monster{0:D2}", MonsterLibrary.dataList[i].modelId );
			pathList.Add( path );
		}
		pathList.Add( "P_EggResorce" );
	}
		
	/// <summary>
	/// Loads the bundles one after another; the first failure stops the loop and leaves
	/// IsAssetBundleComplete false, while IsAssetBundleLoading is cleared in either case.
	/// </summary>
	public IEnumerator LoadAssetBundle() {
		IsAssetBundleLoading = true;
		IsAssetBundleComplete = false;
		CreatePathList();
		bool error = false;
		foreach( string path in pathList ) {
			BriterenPatchManager.Instance.LoadAssetBundleObject( null, path, false, false );
			while( !BriterenPatchManager.Instance.IsDoneAssetBundleObject( path ) ) {
				yield return new WaitForEndOfFrame();
			}
			BriterenPatchManager.ResultCode resultCode = BriterenPatchManager.Instance.CheckAssetBundleObject( path );
			if( resultCode == BriterenPatchManager.ResultCode.Success ) {
			} else {
				error = true;
				break;
			}
		}
		if( !error ) {
			IsAssetBundleComplete = true;
		}
		IsAssetBundleLoading = false;
	}

	/// <summary>
	/// Builds pathList if it is empty and returns true only when the patch manager's check passes
	/// for every path; an empty library yields false.
	/// </summary>
	public bool ChashCheck() {
		if( pathList.Count == 0 ) {
			CreatePathList();
			if( pathList.Count == 0 ) {
				return false;
			}
		}
		foreach( string path in pathList ) {
			if( !BriterenPatchManager.Instance.ChashCheck( path ) ) {
				return false;
			}
		}
		return true;
	}
}

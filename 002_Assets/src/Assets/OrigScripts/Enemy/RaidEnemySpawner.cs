/*
 * Spawns an enemy by looking up EnemyData for emNo, or entry 1 if it is absent. It instantiates
 * its Resources prefab, or prefab 000 flagged as a dummy if that prefab is missing, and passes the
 * data, rate and flag to the new object's EnemyController.
 */
using UnityEngine;


/// <summary>
/// Raid用にタマゴからEnemyが孵化するクラスをScenario用に再利用
/// </summary>
public class RaidEnemySpawner : MonoBehaviour
{
	public static GameObject Create(int emNo, float rate)
	{
		EnemyData enemyData = EnemyLibrary.GetData(emNo);
		if(enemyData == null) {
			enemyData = EnemyLibrary.GetData(1);
		}

		bool useDummy = false;

		// D3 zero-pads the id to three digits, so a PrefabId of 7 loads "EnemiesRes/Enemy007".
		string prefabPath = string.Format("EnemiesRes/Enemy{0:D3}", enemyData.PrefabId);
		object prefab = Resources.Load(prefabPath, typeof(GameObject));

		if(prefab == null) {
			Debug.LogWarning("Missing Enemy Prefab: " + prefabPath);
			prefabPath = string.Format("EnemiesRes/Enemy{0:D3}", 0);
			prefab = Resources.Load(prefabPath, typeof(GameObject));
			useDummy = true;
		}

		GameObject obj = Instantiate((GameObject)prefab) as GameObject;

		if(obj != null) {
			EnemyController ctrl = obj.GetComponent<EnemyController>();

			if(ctrl != null) {
				ctrl.InitSetting(enemyData, rate, useDummy);
			}
		}

		return obj;
	}
}

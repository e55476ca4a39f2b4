/*
 * Loads the Ticket prefab from Resources, instantiates it, starts its flight through InitSetting,
 * and returns the new object.
 */
using UnityEngine;

public class TicketSpawner : MonoBehaviour {
	public static GameObject Create(int type, Vector3 pos) {
		GameObject prefab = Resources.Load("BattleRes/Ticket", typeof(GameObject)) as GameObject;

		GameObject obj = Instantiate(prefab) as GameObject;
		if(null != obj) {
			TicketController loader = obj.GetComponent<TicketController>();
			if(null != loader) {
				loader.InitSetting(type, pos);
			}
		}

		return obj;
	}
}

/*
 * Loads a particle prefab from the Resources "Particles/" folder and instantiates it. The instance
 * is either parented under a GameObject or placed at a world position, and the new object is
 * returned.
 */
using UnityEngine;


public class EffectSpawner:MonoBehaviour {

	//-------------------------------------------------------------------------
	/**
	エフェクト作成.
	*/
	//-------------------------------------------------------------------------
	static public GameObject Create(string effectName, GameObject parentObject ){
		GameObject effectObject = UnityEngine.Object.Instantiate(
		    Resources.Load("Particles/" + effectName, typeof(GameObject))
		) as GameObject;
		// Setting transform.parent keeps the world position, so the prefab's local position is
		// saved and restored to make it an offset from the parent.
		Vector3 tmpPos = effectObject.transform.localPosition;
		
		effectObject.transform.parent = parentObject.transform;
		effectObject.transform.localPosition = tmpPos;
		
		return effectObject;
	}
	
	//-------------------------------------------------------------------------
	/**
	エフェクト作成.
	*/
	//-------------------------------------------------------------------------
	static public GameObject Create(string effectName, Vector3 pos ){
		GameObject effectObject = UnityEngine.Object.Instantiate(
		    Resources.Load("Particles/" + effectName, typeof(GameObject))
		) as GameObject;
		
		effectObject.transform.position = pos;
		
		return effectObject;
	}
}

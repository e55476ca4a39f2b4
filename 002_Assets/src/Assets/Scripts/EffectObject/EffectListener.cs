/*
 * Spawns the named particle effect through EffectSpawner, parented under this component's
 * GameObject.
 */
using UnityEngine;


public class EffectListener : MonoBehaviour
{
    //-------------------------------------------------------------------------
    /**
	エフェクト作成通知.
	*/
    //-------------------------------------------------------------------------
    public void CreateEffect(string effectName)
    {
        // エフェクト作成して親子付け
        EffectSpawner.Create(effectName, this.gameObject);
    }
}

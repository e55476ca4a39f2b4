/*
 * Keeps one spawner that pre-fills the object pool with 30 hit-effect copies and hands out pooled
 * effects configured through HitEffectController.InitSetting. Create returns null until an
 * instance exists, which CreateInstance provides by loading the spawner prefab from Resources.
 */
using UnityEngine;

public class HitEffectSpawner : MonoBehaviour
{
	public GameObject	hitEffect;

	private static HitEffectSpawner instance = null;
	public static HitEffectSpawner Instance { get { return instance; } }

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			ObjectPoolManager.EnablePoolManager();

			ObjectPoolManager.PrePooled(this.hitEffect, 30);
		}
	}

	public	static	HitEffectSpawner	CreateInstance()
	{
		if (instance == null)
		{
			GameObject obj = Instantiate(Resources.Load("RaidRes/HitEffectSpawner", typeof(GameObject))) as GameObject;
			if (obj != null) {
				// An active prefab's Awake already ran inside Instantiate; this line makes sure
				// instance points at the new component either way.
				instance = obj.GetComponent<HitEffectSpawner>();
			}
		}

		return instance;
	}

	public	static	GameObject	Create(bool isCritical, Constants.EAbilityType abilityColor, bool isRaid = false)
	{
		if (instance == null)
		{
			return null;
		}

		GameObject obj = ObjectPoolManager.CreatePooled(instance.hitEffect);

		if (obj != null)
		{
			HitEffectController controller = obj.GetComponent<HitEffectController>();
			if (controller != null)
			{
				controller.InitSetting(isCritical, abilityColor, isRaid);
			}
		}

		return obj;
	}
}

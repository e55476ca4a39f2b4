/*
 * Owns the bullet pool. The first instance becomes the static Instance, and its Awake turns on the
 * pool manager and pre-creates 30 bullets from the prefab. Create takes a bullet from the pool
 * and, when the spawner's isEffect flag is set, switches off that bullet's hit effect, so the two
 * flags are inverted.
 */
using UnityEngine;

/// <summary>
/// 弾スポーン用クラス
/// </summary>
public class BulletSpawner : MonoBehaviour {
	
		public bool isEffect = false;
		public GameObject prefab = null;
	
		/// <summary>
		/// このクラスへの参照を取得をする
		/// </summary>
		private static BulletSpawner self = null;
		public static BulletSpawner Instance {
				get {
						return self;
				}
		}
	
		private void Awake ()
		{
				// Only the first spawner is stored, and Create always draws from its prefab.
				if (self == null) {
						self = this;
				}
			
				//プールを初期化
				ObjectPoolManager.EnablePoolManager();
				// Builds 30 bullets up front so that firing takes from the pool instead of
				// instantiating.
				ObjectPoolManager.PrePooled(prefab, 30);
		}
	
		//弾生成
		public static GameObject Create (int type, int lv = 0)
		{
				//生成
				GameObject obj = ObjectPoolManager.CreatePooled(Instance.prefab);
			
				//フラグが設定されていたら
				if (Instance != null) {
						// Setting isEffect to true on the spawner makes each bullet skip its hit
						// effect and return to the pool on a valid hit.
						if (obj != null && Instance.isEffect) {
								//エフェクトオフ
								BulletController bullet = obj.GetComponent<BulletController> ();
								if (bullet != null) {
										bullet.IsEffect = false;
								}	
						}
				}
				
				return obj;
		}
}

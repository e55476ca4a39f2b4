/*
 * Defines colour sets for hit effects and a pooled bullet that flies right toward the enemy. Once
 * the bullet is taken from the pool, InitSetting and SetShopData give it its attack floor, power,
 * position, speed and industry type. Update moves and spins the bullet, tests it against the
 * enemy's HitRect and calls Damage. A valid hit either plays an effect, in which case the bullet
 * returns to the pool after the emitter stops emitting, or returns it at once. OnDisable puts the
 * fields back to their defaults so that the next pooled use starts fresh.
 */
using UnityEngine;

/// <summary>
/// カラーパターン
/// </summary>
[System.Serializable]
public class EffectColor {
		public Color[] col = new Color[5];
	
		public EffectColor () {}
		public EffectColor (Color color) {
				// Copies the colour into all five entries, then sets entry 3 to half alpha and
				// entry 4 to fully transparent.
				for (int i = 0; i < col.Length; i++) {
						col [i] = color;
						if (i == 3) {
								col [i].a = 0.5f;
						} else if (i == 4) {
								col [i].a = 0.0f;
						}
				}
		}
}

/// <summary>
/// 弾制御クラス
/// </summary>
public class BulletController : MonoBehaviour {
		public enum BULLET_TYPE { eNORMAL }
	
		/// <summary>パラメータカラーパターン</summary>
		public EffectColor[] industryEffectColor = new EffectColor[5];	
	
		/// <summary> 通常の弾着弾エフェクト </summary>
		public ParticleEmitter hitEffect;
		/// <summary> 弱点属性の着弾エフェクト </summary>
		public ParticleEmitter criticalEffect;

		/// <summary> 着弾エフェクト </summary>
		private ParticleEmitter effect = null;
		
		/// <summary> エフェクト設定スイッチ </summary>
		private bool isEffect = true;	//原則として、true（生成時は設定が変更されている）
	
		/// <summary> Transformコンポーネント </summary>
		private Transform myTransform = null;
		/// <summary> アプリケーションデータ </summary>
		private ApplicationData myAppData = null;
		/// <summary> スプライト </summary>
		private tk2dSprite sprite = null;
	
		/// <summary> 参照する汎用敵クラス </summary>
		private EnemyController target = null;
		/// <summary> 移動スイッチ </summary>
		private bool isMove = false;
		/// <summary> 設定が完了しているスイッチ </summary>
		private bool isSetup = false;
		/// <summary> 弱点属性の着弾かを決めるスイッチ </summary>
		private bool isWeak = false;
	
		/// <summary> 装填された時のフロア </summary>
		private int mAttackFloor = 0;
		/// <summary> 装填されたクッションの攻撃力 </summary>
		private int mAttackPower = 0;
		/// <summary> 装填されたクッションの属性 </summary>
		private int mIndustryType = 0;
		/// <summary> 初期状態の塊アニメーションを保持するためにスプライトのIdを記憶しておく</summary>
		private int mDefaultSpriteId = 0;
	
		/// <summary> 弾スピード </summary>
		private float mMoveSpeed = 1.0f;
	
		/// <summary>
		/// 弾エフェクトのON/OFF　OFF時は弾残像エフェクトが何かのまま残る
		/// </summary>
		public bool IsEffect {
				get {
						return isEffect;
				}
				set {
						isEffect = value;
				}
		}
	
		/// <summary>
		/// 初期化
		/// </summary>
		private void Awake ()
		{
				myTransform = transform;
			
				if (sprite == null) {
						sprite = myTransform.GetComponent<tk2dSprite> ();
						// Remembers the default sprite so that OnDisable can restore it when the
						// bullet goes back to the pool.
						mDefaultSpriteId = sprite.GetSpriteIdByName("pillow");
						sprite.spriteId = mDefaultSpriteId;
				}
			
				mIndustryType = 0;
			
				myAppData = ApplicationDataManager.AppData;
		}
		
		/// <summary>
		/// 弾移動制御
		/// </summary>
		private void Update ()
		{	
				if (isSetup) {
					
						// Returns the bullet to the pool once the battle is over or there is no
						// enemy.
						if (!BattleController.Instance.IsBattle || target == null) {
								ObjectPoolManager.DestroyPooled(gameObject);
								return;
						}

						// While paused, the bullet freezes in place and is not returned to the
						// pool.
						if (myAppData.IsPause) {
								return;
						}
			
						if (isMove) {
								//移動
								Vector3 temp = myTransform.localPosition;

								// Speed is in units per second and is scaled by game speed. For
								// example, 4 units per second at GameSpeed 2 moves 8 units per
								// second.
								float moveSpeed = mMoveSpeed * CrazyTower.GameSpeed;
								temp.x += moveSpeed * Time.deltaTime;
								myTransform.localPosition = temp;
							
								//回転
								myTransform.Rotate(Vector3.forward, -15.0f);
							
								//着弾判定
								if (target.IsMove && !target.IsDead) {//ターゲットのオブジェクトが存在したら
									
										float left = 0.0f;
										float top  = 0.0f;

										float right  = 0.0f;
										float bottom = 0.0f;
										
										// A hit needs the bullet's x to be past the enemy's left
										// edge and its y to be within the enemy's top and bottom
										// edges.
										target.HitRect(ref left, ref top, ref right, ref bottom);

										if (temp.x >= left &&
												temp.y <= top &&
												temp.y >= bottom) {

												//あたった
												isMove = false;	//移動処理のスキップ
												// Setting isMove to false stops movement and further
												// hit tests, so one bullet can deal damage only
												// once.
												sprite.Hide (true);//見えない

												// Hitしたenemyの情報を取得                     
												if (target.Damage (mAttackPower, mIndustryType, mAttackFloor, ref isWeak)) {

														//ダメージが有効だったら、
														if (isEffect) {
																//ダメージエフェクト
																CreateHitEffect ();
														} else {
																// With effects turned off by the spawner, a valid
																// hit returns the bullet to the pool at once.
																ObjectPoolManager.DestroyPooled(gameObject, false);
														}
												}
										}
								}
								
								//画面外に出たら削除
								if (temp.x > 1.0f) {
										// A bullet whose x passes 1.0 has left the screen and goes
										// back to the pool.
										ObjectPoolManager.DestroyPooled(gameObject);
								}
									
						} else if (effect != null && !effect.emit) {
								//着弾エフェクト処理
								//エフェクトが再生されて終了状態になったら綺麗サッパリしてしまう。
								//エフェクトの状態をチェックしてここにくる。
								ObjectPoolManager.DestroyPooled(gameObject, false);
						}
				}
		}
		
		/// <summary>
		/// 発射初期設定
		/// </summary>
		public void InitSetting (int attackFloor, int attackPower, Vector3 pos, float second)
		{				
				mAttackFloor = attackFloor;
				mAttackPower = attackPower;
				
				pos.y += 0.05f;
				pos.z = -5.5f;
				myTransform.position = pos;
				target = BattleController.Instance.Enemy;
				sprite.Hide (false);
				
				// second秒で移動するように設定
				mMoveSpeed = FloorManager.FloorWidth / second;
			
				// Speed is set so the bullet crosses one floor width in the given number of
				// seconds. For example, a width of 2 and 0.5 seconds gives 4 units per second.
				isMove = true;
				isSetup = true;
		}
	
		public void SetShopData(ShopData sd, int index) {
				//クッション属性の設定
				sprite.spriteId = sprite.GetSpriteIdByName(sd.GetGoodsImageName(index));
				// The industry type decides the tint of the weak-point hit effect.
				mIndustryType = sd.IndustryType;
		}
	
		/// <summary>
		/// プール破棄時
		/// </summary>
		void OnDisable() {
				// Runs when the pool disables the bullet. It resets every per-shot field so that
				// Update ignores the bullet until InitSetting runs again.
				if (sprite != null) {
						sprite.spriteId = mDefaultSpriteId;
						sprite.Hide(true);
				}
				
				mIndustryType = 0;
				
				effect = null;
				target = null;
				mAttackFloor = 0;
				mAttackPower = 0;
				isMove = false;
				isSetup = false;
		}
	
		/// <summary>
		/// ダメージエフェクト
		/// </summary>
		private void CreateHitEffect ()
		{		
				// A weak-point hit uses the critical emitter, tinted by
				// industryEffectColor[mIndustryType], so the industry type must be between 0 and
				// 4. A normal hit uses the plain emitter without a tint.
				if (effect == null) {					
						//エフェクトの作成
						if (isWeak) {		
								effect = criticalEffect;
						} else {
								effect = hitEffect;
						}
				
						//エフェクト起動
						(effect as ParticleEmitter).gameObject.active = true;
						HitEffect hitEffectScript = (effect as ParticleEmitter).gameObject.GetComponent<HitEffect> ();
						if (hitEffectScript != null) {
								if (isWeak) {
										int index = mIndustryType;
										hitEffectScript.SetColor (industryEffectColor [index], false);
								}
								hitEffectScript.Emit ();
						}
				}
		}
}

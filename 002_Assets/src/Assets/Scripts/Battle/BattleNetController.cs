/*
 * Animates a net effect sprite. Awake shrinks it to zero size, and Init grows it by 0.1 per frame
 * up to full size. Update then pulses its alpha and scale from Time.time until Exit shrinks it
 * back over about ten frames and destroys it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 捕獲アイテム、網のエフェクト
/// </summary>
public class BattleNetController : MonoBehaviour {
	
		/// <summary>スプライト</summary>
		private tk2dSprite sprite = null;
		/// <summary>状態フラグ</summary>
		private bool isSetup = false;
	
		/// <summary>
		/// 初期化
		/// </summary>
		private void Awake ()
		{									
				if (sprite == null) {
						sprite = GetComponent<tk2dSprite> ();
						sprite.scale = Vector3.zero;
				}
		}

		/// <summary>
		/// 拡大縮小しつつフェードしていく
		/// </summary>
		private void Update ()
		{
				if (isSetup) {
						Color c = sprite.color;
					
						// PingPong over 0.7 keeps alpha between 1.0 and 0.3.
						c.a = 1.0f - Mathf.PingPong (Time.time, 0.7f);
						sprite.color = c;
					
						Vector3 scale = sprite.scale;
						// Scale x swings between 1.0 and 1.2, and y is offset by 0.1 seconds so
						// that the two axes pulse out of step.
						scale.x = 1.0f + Mathf.PingPong (Time.time, 0.2f);//x
						scale.y = 1.0f + Mathf.PingPong (Time.time + 0.1f, 0.2f);//y
						sprite.scale = scale;
				}
		}
		
		/// <summary>
		/// 出現アニメーション開始
		/// </summary>
		public void Init ()
		{
				StartCoroutine (StartProduction ());
		}
	
		/// <summary>
		/// 消えるアニメーション開始
		/// </summary>
		public void Exit ()
		{
				StartCoroutine (EndProduction ());
		}
	
		/// <summary>
		/// 出現演出
		/// </summary>
		private IEnumerator StartProduction ()
		{										
				float value = 0.0f;
					
				while (value < 1.0f) {					
						sprite.scale = Vector3.one * value;
						value += 0.1f;
						yield return null;
				}
			
				// The pulsing in Update starts only once the grow-in has finished.
				isSetup = true;
		
				yield return null;
		}
	
		/// <summary>
		/// 消える演出
		/// </summary>
		private IEnumerator EndProduction ()
		{
				float value = 1.0f;
					
				while (value > 0.0f) {					
						sprite.scale = Vector3.one * value;
						value -= 0.1f;
						yield return null;
				}
				
				DestroyImmediate (gameObject);
				yield return null;
		}
}

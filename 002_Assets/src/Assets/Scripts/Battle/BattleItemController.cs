/*
 * Drops a battle item sprite onto the enemy and applies its effect on landing. InitSetting places
 * the item one unit above the enemy, picks a sprite for types 0 to 3 and sets a gravity from the
 * floor height. Update accelerates the item downward, scaled by game speed. When the item's y
 * reaches the enemy's y, Hit calls BattleController.ItemEffect and destroys the object.
 */
using UnityEngine;

public class BattleItemController : MonoBehaviour {
	
		/// <summary> トランスフォーム </summary>
		private Transform myTransform = null;
		/// <summary> スプライト </summary>
		private tk2dSprite sprite = null;
	
		/// <summary> 基準の敵 </summary>
		private EnemyController target = null;
	
		/// <summary> 移動フラグ </summary>
		private bool isMove = false;
		/// <summary> 設定フラグ </summary>
		private bool isSetup = false;
		/// <summary> 重力 </summary>
		private float gravity = 0.0f;
		/// <summary> 移動スピード </summary>
		private float mMoveSpeed;
		/// <summary> アイテム種類 </summary>
		private int itemType = 0;

		private void Awake ()
		{
				myTransform = transform;
			
				if (sprite == null) {
						sprite = myTransform.GetComponent<tk2dSprite> ();
				}
		}
	
		private void Update ()
		{
				if (isSetup && isMove) {
						Vector3 temp = myTransform.localPosition;
					
						//移動
						mMoveSpeed += gravity * Time.deltaTime * CrazyTower.GameSpeed;
						// mMoveSpeed is a distance per frame, and it grows each frame by gravity ×
						// deltaTime, so the fall accelerates.
						temp.y -= mMoveSpeed;
						myTransform.localPosition = temp;
					
						//着弾判定
						if (target != null) {
								if (temp.y <= target.Position.y) {
										//あたり！！
										Hit ();
								}
						}			
				}
		}
	
		public void InitSetting (Vector3 pos, int type)
		{
				// The target is captured at spawn time, so the item falls toward whatever enemy
				// was current then.
				target = BattleController.Instance.Enemy;
				pos.y += 1.0f;
				pos.z = -5.5f;
				myTransform.position = pos;
			
				itemType = type;
				string name = "btPot";
				// Unknown types keep the btPot sprite, but itemType is passed on unchanged, so
				// ItemEffect logs a warning.
				switch (type) {
						case 0:
								name = "btNetFall";
								break;
						
						case 1:
								name = "btPoison";
								break;
						
						case 2:
								name = "btPot";
								break;
						
						case 3:
								name = "btBomb";
								break;
				}
			
				sprite.spriteId = sprite.GetSpriteIdByName (name);
			

				float fallTime = 1.5f;
				mMoveSpeed = 0.0f;
				// For example, a FloorHeight of 3 gives a gravity of 3 / 1.5 = 2.
				gravity = FloorManager.FloorHeight / fallTime;		
			
				isMove = true;
				isSetup = true;
		}
	
		/// <summary>
		/// 着弾処理
		/// </summary>
		private void Hit ()
		{
				BattleController.Instance.ItemEffect (itemType);
				DestroyImmediate (gameObject);
		}
}

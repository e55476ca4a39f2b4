using UnityEngine;

/// <summary>
/// ガイド表示
/// 自分と兄弟以外の場所に置くようにしてください。
/// </summary>
public class UIHelpMark : MonoBehaviour {

	/// <summary>
	/// ガイド矢印のスプライト
	/// </summary>
	private tk2dSprite arrow;

	/// <summary>
	/// ガイド矢印の角度
	/// </summary>
	private int mDegree = 0;

	/// <summary>
	/// 自分自身のトランスフォーム
	/// </summary>
	private Transform myTransform;

	/// <summary>
	/// ガイド矢印のトランスフォーム
	/// </summary>
	private Transform arrowTransform;

	/// <summary>
	/// 動作時間
	/// </summary>
	private float deltaTime = 0.0f;

	/// <summary>
	/// 現在の待機時間
	/// </summary>
	private float waitTime = 0.0f;

	/// <summary>
	/// 待機サイクル
	/// </summary>
	private float waitCount = 0.0f;

	/// <summary>
	/// 移動距離
	/// </summary>
	public float mDistance = 1.0f;

	/// <summary>
	/// 移動速度
	/// </summary>
	public float mSpeed = 1.0f;

	/// <summary>
	/// 片側の待機時間
	/// </summary>
	public float mWaitTime = 0.5f;

	/// <summary>
	/// 待機サイクル
	/// </summary>
	public int mWaitCount = 3;

	/// <summary>
	/// 手の表示状態(true:非表示, false:表示)
	/// </summary>
	private bool isHidden = true;

	/// <summary>
	/// 手の表示状態プロパティ
	/// </summary>
	public bool IsHidden { get { return isHidden; } }

	/// <summary>
	/// 一回目のオブジェクト更新の前に呼ばれます。
	/// </summary>
	void Awake() {
		this.myTransform = transform;
		// ガイド矢印のスプライトを格納
		if (this.arrow == null) {
			// Awake requires a child named "HelpArrow" carrying a tk2dSprite, or this line or the
			// next throws.
			this.arrowTransform = this.myTransform.Find("HelpArrow");
			this.arrow = this.arrowTransform.GetComponent<tk2dSprite>();
			this.arrow.Hide(true);
		}
	}

	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update() {
		// 非表示が選択されておらず、ガイド矢印が存在したら実行
		if (!this.isHidden && this.arrow != null) {
			// 指定の時間いっぱい待機
			if (this.waitTime > 0) {
				this.waitTime -= Time.deltaTime;
				// Zeroing deltaTime while waiting makes each burst restart the ping-pong from its
				// start.
				this.deltaTime = 0;
			}
			// 動作開始
			else {
				this.deltaTime += Time.deltaTime * mSpeed;
				Vector3 pos = this.arrowTransform.localPosition;
				// 0°  90°
				//     ↑
				// ←   *
				int degree = this.mDegree/90;
				// 1時の方角
				if (degree == 0) {
					// 0時の方向
					if (this.mDegree%90 == 0) {
						pos.y = Mathf.PingPong(deltaTime, mDistance);
					}
					// 1時の方向
					else {
						pos.x = this.mDistance - Mathf.PingPong(deltaTime, mDistance) - this.mDistance;
						pos.y = Mathf.PingPong(deltaTime, mDistance);
					}
				}
				// 4時の方角
				else if (degree == 1) {
					// 3時の方向
					if (this.mDegree%90 == 0) {
						pos.x = -Mathf.PingPong(deltaTime, mDistance);
					}
					// 4時の方向
					else {
						pos.x = mDistance - Mathf.PingPong(deltaTime, mDistance) - this.mDistance;
						pos.y = this.mDistance - Mathf.PingPong(deltaTime, this.mDistance) - this.mDistance;
					}
				}
				// 7時の方角
				else if (degree == 2) {
					// 6時の方向
					if (this.mDegree%90 == 0) {
						pos.y = -Mathf.PingPong(deltaTime, mDistance);
					}
					// 7時の方向
					else {
						pos.x = Mathf.PingPong(deltaTime, mDistance);
						pos.y = this.mDistance - Mathf.PingPong(deltaTime, mDistance) - this.mDistance;
					}
				}
				// 10時の方角
				else {
					// 9時の方向
					if (this.mDegree%90 == 0) {
						pos.x = Mathf.PingPong(deltaTime, this.mDistance);
					}
					// 10時の方向
					else {
						pos.x = Mathf.PingPong(deltaTime, mDistance);
						pos.y = Mathf.PingPong(deltaTime, mDistance);
					}
				}
				this.arrowTransform.localPosition = pos;

				// One out-and-back ping-pong spans 2*mDistance, and waitCount is mWaitCount*2.
				// With mDistance 1 and mWaitCount 3, the arrow pauses once deltaTime reaches 6,
				// after three full swings.
				if (this.deltaTime >= this.mDistance*this.waitCount) {
					this.waitTime = this.mWaitTime;
				}
			}
		}
	}

	/// <summary>
	/// ガイドマークを指定の場所に設置
	/// </summary>
	/// <param name="obj">表示する対象</param>
	/// <param name="offset">位置補正用</param>
	/// <param name="degree">ガイド矢印の角度(時計盤を参考にしてください。)</param>
	public void Setting(GameObject obj, Vector2 offset, int degree) {
		base.gameObject.active = true;
		if(this.arrow != null) {
			this.arrow.gameObject.active = true;
		}
		if (obj != null) {
			base.gameObject.layer = obj.layer;
			this.myTransform.parent = obj.transform;
			this.arrow.gameObject.layer = obj.layer;
		}

		Vector3 pos = Vector3.zero;
		pos.x = offset.x;
		pos.y = offset.y;
		pos.z = -1;

		this.myTransform.localPosition = pos;
		// This converts the clock-style input into a counter-clockwise z rotation: 90 becomes 270,
		// 30 becomes 330, and 0 or 360 stays 0.
		this.mDegree = (degree % 360 == 0 ? 0 : 360 - degree % 360);
		this.arrowTransform.localPosition = Vector3.zero;
		// 回転させる
		Quaternion rotate = Quaternion.identity;
		rotate.eulerAngles = new Vector3(0, 0, this.mDegree);
		this.arrowTransform.localRotation = rotate;
		this.deltaTime = 0;
		this.waitTime = 0;
		this.waitCount = this.mWaitCount*2.0f;

		this.Hide(false);
	}

	/// <summary>
	/// ガイドマークを非表示に設定
	/// </summary>
	public void Hide(bool isHidden) {
		this.arrow.Hide(isHidden);
		// 非表示にした場合は親子関係を解除
		if (isHidden) {
			// Hiding also detaches the mark from its target; Setting parents it again.
			this.myTransform.parent = null;
		}
		this.isHidden = isHidden;
	}
}

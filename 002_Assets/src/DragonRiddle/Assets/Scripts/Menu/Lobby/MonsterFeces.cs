/*
 * Manages one dropping in a monster room: its sprite, its change into a coin after CHNAGE_TIME
 * hours, and the animation when it is cleaned. The room calls Init with place, type, color and
 * spawn time, and Start then picks the sprite and checks for the coin change, which is checked
 * again whenever the app resumes. A tap reaches Cleaning through MonsterFecesCollider, which plays
 * wipe for a dropping or away for a coin. Each EndPoint call then advances a two-step sequence
 * held in count: step 0 flies the dropping along two parabolic arcs in Flying, and step 1 reports
 * the cleaning to the room and destroys the object.
 */
using UnityEngine;
using System;
using System.Collections;

public class MonsterFeces : MonoBehaviour
{
	// 掃除音.
	public AudioClip wipe;
	public AudioClip coin;

	private Transform myTransform;
	private Animation myAnimation;
	private tk2dSprite sprite;

	private Transform mTargetPoint;

	//動的データ
	private int count;
	private DateTime mOutbreakTime;
	private MonsterRoomController mRoomCtrl;
	private int mPlace;

	readonly int CHNAGE_TIME = 48;	//coinに変化する時間

	[SerializeField] private int cleaningPoint = 5;
	[SerializeField] private int dirtyPoint = 1;

	public float flyingSpeed = 1f;
	/// <summary>
	/// Type 0 marks a coin, and 1 to 6 select a dropping sprite.
	/// </summary>
	private int mType = -1;
	private int mColorType = -1;
	//緑はあつかってない
	private string[] mColorTypeName = new string[] {
		"g",
		"y",
		"b",
		"r",
	};

	//I guest
	public DateTime OutBreakTime
	{
		get
		{
			return mOutbreakTime;
		}

		set
		{
			mOutbreakTime = value;
		}
	}

	//I guest
	public int Place
	{
		get
		{
			return mPlace;
		}
	}
	//I guest
	public int Type
	{
		get
		{
			return mType;
		}
	}
	public int ColorType
	{
		get
		{
			return mColorType;
		}
	}

	private void Awake()
	{
		myTransform = transform;

		myAnimation = animation;

		sprite = myTransform.Find("Sprite").GetComponent<tk2dSprite>();

		MonsterFecesCollider fecesCollider = sprite.GetComponent<MonsterFecesCollider>();
		if ( fecesCollider != null ) {
			fecesCollider.ParentScript = this;
		}
	}

	private void Start()
	{
		// The color sprite is set first so that ChangeCoin can then replace it with the coin
		// sprite when it is due.
		SetColor( mColorType );

		//フンがコインになってれば違う「モノ」に変更
		ChangeCoin();
	}

	//バックグラウンドに行く直前は変化はまだだが
	//戻ってきたときにすでに変化してれば変更
	void OnApplicationPause(bool pause) {
		//バックグラウンドになっていく場合は処理なし.
		if(pause){
			// スリープ状態にはならない.
			return;
		}
		
		ChangeCoin();
	}

	private void ChangeCoin()
	{
		if ( sprite != null )
		{
			// 出現からの時間を求める.
			TimeSpan ts = DateTime.Now - this.mOutbreakTime;
			
			// TotalHoursで何時間経過したかを取得できる.
			int etime = (int)ts.TotalHours;

			if(etime >= CHNAGE_TIME){	//コインになる
				this.mType = 0;	//フン消すのに使う
				sprite.spriteId = sprite.GetSpriteIdByName("feces_coin");

				//未清掃フンをコインに変化したのでカウントアップ
				CrazyTowerDatabaseHelper.Instance.CountUpUnpieToCoin();

			}//if
		}
	}

	//ルームコントローラ内でする
	// monster_feces_id;	// 食事が落ちているid(フンのtypeに利用).
	public int Init(int index,int type,int color_type,
	                    MonsterRoomController ctrl,
	                    DateTime time)
	{
		mPlace = index;
		mType = type;
		mColorType = color_type;
		mRoomCtrl = ctrl;
		mOutbreakTime = time;
		//フンやさんからやってくるフンが-1でくるとき用
		if ( mType <= 0 )
		{
			// Random.Range with ints excludes its upper bound, so a type of -1 or 0 becomes a
			// value from 1 to 6, and the caller gets that value back.
			mType = UnityEngine.Random.Range( 1, 7 );
		}
		return mType;
	}

	public int CalcDirtyPoint( int excess )
	{
		// Returns the serialized dirtyPoint as is.
		return this.dirtyPoint;
	}

	private void SetColor(int type)
	{
		if ( sprite != null )
		{
			if ( type < 0 ) {
				// A negative color type picks a random index from 0 to 3.
				type = UnityEngine.Random.Range(0,this.mColorTypeName.Length);
			}
			// For example, index 2 with type 3 gives the sprite name "feces_b3".
			string fileName = String.Format("feces_{0:S}{1:D}", this.mColorTypeName[type], this.mType);
			sprite.spriteId = sprite.GetSpriteIdByName(fileName);
		}
	}

	public void EndPoint()
	{
		if ( myAnimation != null )
		{
			myAnimation.Stop();
			if ( count == 0 )
			{
				myAnimation.Play("fly");
				if ( mTargetPoint != null ) {
					StartCoroutine(this.Flying());
				}
			}
			else if ( count == 1 )
			{
				if ( this.mRoomCtrl != null ) {
					this.mRoomCtrl.Cleaning(mPlace, mType, this.cleaningPoint);
				}
				// A coin skips the flight because Cleaning already set count to 1.
				Destroy(gameObject);
			}
		}
		count++;
	}

	public void Cleaning(Transform point)
	{
		if ( sprite != null && sprite.boxCollider != null ) {
			// Disabling the collider blocks further taps, and IsCollider then reports false.
			sprite.boxCollider.enabled = false;
		}

		switch ( this.mType )
		{
		case 0:
			if ( myAnimation != null ) {
				myAnimation.Play("away");
			}
			count = 1;
			//effect生成
			Vector3 pos = myTransform.position;
			// Moves the coin effect slightly toward the camera so it draws in front of the sprite.
			pos.z -= 0.1f;
			EffectSpawner.Create( "coin", pos );
			BriterenSoundManager.playSe( coin, 1f, 1.0f, false, 1 );
			break;

		default:
			if ( myAnimation != null ) {
				myAnimation.Play("wipe");
			}
			BriterenSoundManager.playSe( wipe, 1f, 1.0f, false, 1 );
			count = 0;
			break;
		}

		// Flying reads this point only when EndPoint starts it, so Cleaning has to be called
		// first.
		this.mTargetPoint = point;
	}

	public bool IsCollider()
	{
		if ( sprite != null ) {
			return sprite.boxCollider.enabled;
		}
		return false;
	}

	private IEnumerator Flying()
	{
		float height = sprite.GetMeshHeight();

		//移動する距離を計算
		Vector3 pos1 = myTransform.position;
		Vector3 pos2 = mTargetPoint.position;
		Vector3 pos3 = myTransform.parent.position;

		//フンのきえる位置
		pos3.y += FloorManager.FloorHeight - height;

		float h1 = pos3.y - pos1.y;
		float h2 = pos3.y - pos2.y;
		Vector3 temp = pos2 - pos1;
		float l = temp.x;	//長さ
		float m_speed = flyingSpeed * Mathf.Abs(l);
		// Splits the horizontal distance by the two rises to place the apex: with rises h1 = 3 and
		// h2 = 2 and a distance l = 5, x = 5 × 2 / 5 = 2, so the apex lies 2 units before the
		// target.
		float x = l * (h2 / (h1 + h2));
		pos3.x = pos2.x - x;

		//まずは頂点に到着
		pos2 = pos3;
		bool isBigger = false;
		if(pos1.x > pos2.x) { isBigger = true; }
		Transform target = this.myTransform;

		float n = -2;
		// Solves y = n·x² + m·x + k through both points with n fixed at -2: from (0,0) to (1,1), m
		// = (0 − 1 − 0 + (−2)·1) / (0 − 1) = 3 and k = 0, and at x = 1 this gives 1.
		float m = (pos1.y - pos2.y - n * pos1.x * pos1.x + n * pos2.x * pos2.x) / (pos1.x - pos2.x);
		float k = pos1.y - n * pos1.x * pos1.x - m * pos1.x;

		while ( true )
		{
			Vector3 pos = target.position;
			pos.y = func(pos.x,n,m,k);
			// The height comes from the x value before this step's move, and x moves at a fixed
			// speed of flyingSpeed × |l| per second.
			pos.x = Mathf.MoveTowards( pos.x, pos2.x, m_speed * Time.deltaTime );

			target.position = pos;
			//x座標が目標地点まで行ってるかチェック
			int x1 = (int)(pos.x * 1000);
			int x2 = (int)(pos2.x * 1000);
			int y1 = (int)(pos.y * 1000);
			int y2 = (int)(pos2.y * 1000);

			if(isBigger) {
				if(x1 <= x2 && y1 <= y2) {
					// The object's z is kept, so this first leg only snaps x and y to the apex.
					pos2.z = target.position.z;
					target.position = pos2;
					break;	//ループから抜ける
				}
			}
			else {
				if(x1 >= x2 && y1 <= y2) {
					pos2.z = target.position.z;
					target.position = pos2;
					break;	//ループから抜ける
				}
			}

			yield return null;
		}

		//今度はタッチされた場所まで移動
		pos1 = this.myTransform.position;
		pos2 = mTargetPoint.position;
		isBigger = false;
		if(pos1.x > pos2.x) { isBigger = true; }
		n = -2;
		m = (pos1.y - pos2.y - n * pos1.x * pos1.x + n * pos2.x * pos2.x) / (pos1.x - pos2.x);
		k = pos1.y - n * pos1.x * pos1.x - m * pos1.x;

		while ( true )
		{
			Vector3 pos = target.position;
			pos.y = func(pos.x,n,m,k);
			pos.x = Mathf.MoveTowards( pos.x, pos2.x, m_speed * Time.deltaTime );

			target.position = pos;
			//x座標が目標地点まで行ってるかチェック
			int x1 = (int)(pos.x * 1000);
			int x2 = (int)(pos2.x * 1000);
			int y1 = (int)(pos.y * 1000);
			int y2 = (int)(pos2.y * 1000);
			if(isBigger) {
				if(x1 <= x2 && y1 <= y2) {
					// The second leg snaps to the full target position, including z.
					target.position = pos2;
					break;	//ループから抜ける
				}
			}
			else {
				if(x1 >= x2 && y1 <= y2) {
					target.position = pos2;
					break;	//ループから抜ける
				}
			}
			
			yield return null;
		}
		
		if ( myAnimation != null ) {
			myAnimation.Play("away");
		}
		
		yield return null;
	}
	
	private float func(float x,float a,float b,float c) {
		return a * x * x + b * x + c;
	}

	private IEnumerator AutoCleaning()
	{
		yield return new WaitForSeconds(0.5f);

		Destroy( gameObject );
		yield return null;
	}

	//フンがコイン状態かテスト、アウトゲーム上は書き換えない
	public void DebugChangeCoin()
	{
		// Unlike ChangeCoin, this does not count up in the database.
		this.mType = 0;
		sprite.spriteId = sprite.GetSpriteIdByName("feces_coin");
	}

	public DateTime ChangeTime()
	{
		//今日が排泄日にチェックしコインに返信する
		DateTime change = mOutbreakTime.AddHours(CHNAGE_TIME);
		return change;
	}
}

/*
 * Runs one enemy in a tower battle. InitSetting places it at the entrance floor and sets up its
 * hit points, anger threshold and drop tickets. After MoveStart, Update calls Move each frame,
 * which climbs the enemy toward mEndFloorLine and moves the main camera up by the same amount.
 * Damage and ItemDamage lower HP, update the gauge and trigger anger, drops or Dead. SpeedDown,
 * Fall and Poison set timed or one-shot states that Move and CalcDamage read. BattleContinue
 * slides the enemy back down and resumes it through ContinueSetting, while StartFadeOut fades the
 * sprites and then reports a victory.
 */
using UnityEngine;
using System.Collections;

public class EnemyController : MonoBehaviour {

	public float			xOffset = 0.0f;
	public float			yOffset = 0.0f;
	/// <summary>
	/// Added to the entrance height in InitPosition and ContinueProduction; its absolute value
	/// raises the top of both hit rects, and its negation sets the star effect's local y.
	/// </summary>
	public float			yAnchorOffset = 0.0f;

	public tk2dSprite		body;
	public tk2dSprite[]		parts;

	/// <summary>
	/// InitSetting moves every non-null root to local x = 5.
	/// </summary>
	public Transform[]		roots;
	/// <summary>
	/// Vertical reach of HitRect; AttackRect reaches 1.5 times as far.
	/// </summary>
	public float			hitHeight = 1f;

	/// <summary>
	/// HP at or below which CheckAnger switches on the anger state; InitSetting sets it as a random
	/// share of max HP.
	/// </summary>
	private int				angerHitPoint = 0;

	private EnemyData	emData = null;
	private Transform	myTransform = null;
	private Transform	cameraTransform = null;
	private Animation	myAnimation = null;

	private ApplicationData myAppData;

	/// <summary>
	/// Clip name last started by PlayAnimation, including its suffix; PauseAnimation and SetPause
	/// toggle only this clip.
	/// </summary>
	private string		currentAnimation = string.Empty;
	
	private	bool		isSetup = false;
	private	bool		isMove = false;
	private bool		isDead = false;
	/// <summary>
	/// Climb speed in units per second, before the anger, slow and game-speed multipliers in Move.
	/// </summary>
	private float		mMoveSpeed = 0.0f;

	private	bool		isSpeedDown = false;
	/// <summary>
	/// Counts down in game-speed-scaled seconds while isSpeedDown is set.
	/// </summary>
	private float		mSpeedDownTime = 0.0f;

	// 床を進む距離
	private float		mFloorMoveValue = 0.0f;
	// やられた時の床
	private int			mKillFloor = 0;
	/// <summary>
	/// Set by Dead: true for a kill by ItemDamage, false for a kill by Damage.
	/// </summary>
	private bool		isItemKill = false;
	// ヒットポイント
	private int			mMaxHitPoint = 0;
	/// <summary>
	/// Can go below zero on the killing hit; Dead fires at zero or less.
	/// </summary>
	private int			mHitPoint = 0;

	//---

	// 到達場所判定用の床 - ok
	private int			mFloor = 0;
	// 到達場所判定用の最大床 - ok
	private int			mEndFloor = 0;
	// 到達場所判定用の最大床の高さ
	private float		mEndFloorLine = 0.0f;

	// カメラの推奨移動可能範囲外に出ない場所で到達場所判定用の最大床の高さ
	private float		mEndCameraLine = 0.0f;

	//---

	// 落とされる高さ - ok
	private bool		isFall = false;
	/// <summary>
	/// Local y that Move slides the enemy down to while isFall is set.
	/// </summary>
	private float		yFall = 0.0f;

	// 溶解状態 - ok
	private bool		isPoison = false;
	/// <summary>
	/// Remaining poison time in game-speed-scaled seconds; while isPoison is set, CalcDamage
	/// doubles damage.
	/// </summary>
	private float		mPoisonTime = 0.0f;

	// 狂暴状態 - ok
	private bool		isAnger = false;

	// ネットエフェクト
	private BattleNetController btNetCtrl = null;

	/// <summary>
	/// Awake creates the three effects and parents them to the enemy; each stays null if its prefab
	/// or HitEffect component is missing.
	/// </summary>
	private HitEffect	poison = null;	// 溶解
	private HitEffect	star = null;	// 星
	private HitEffect	bomb = null;	// きらきら

	// 敵の狂暴状態時の表示色
	public Color		angerColor = new Color(1f, 0f, 0f, 1f);

	// ドロップ
	private struct DropTicket {
		/// <summary>
		/// Index 0 to 3 into emData.TicketRate, passed to TicketSpawner.Create.
		/// </summary>
		public	int		type;
		/// <summary>
		/// The drop spawns once mHitPoint falls to or below this value.
		/// </summary>
		public	int		hp;
		/// <summary>
		/// Marks a ticket as already dropped so CheckDrop spawns it only once.
		/// </summary>
		public	bool	isGet;
	}

	/// <summary>
	/// Holds boxed DropTicket values, so any change must be written back into the list, as
	/// CheckDrop does.
	/// </summary>
	private ArrayList	tickets = new ArrayList();

	//---

	// SE
	public string		seDamageName = string.Empty;
	public string		seCriticalName = string.Empty;
	public string		seDeadName = string.Empty;
	public string		seEscapeName = string.Empty;

	/// <summary>
	/// Resolved once in Awake from the name fields, so later changes to the names have no effect.
	/// </summary>
	private AudioClip	seDamage = null;
	private AudioClip	seCritical = null;
	private AudioClip	seDead = null;
	private AudioClip	seEscape = null;

	//---

	public Vector3 Position
	{
		get
		{
			// Returns zero once OnDestroy has cleared the cached transform.
			if(this.myTransform != null){
				return this.myTransform.position;
			}
			return Vector3.zero;
		}
	}

	//---

	public Vector3 LocalPosition
	{
		get
		{
			if(this.myTransform != null){
				return this.myTransform.localPosition;
			}
			return Vector3.zero;
		}
	}

	//---

	public void AttackRect(ref float x, ref float y, ref float w, ref float h){
		// x and w are both the enemy's x, so the rect is a vertical segment. y is its top and h is
		// the y of its bottom, not a height. Example: position.y 2, yAnchorOffset -0.5, hitHeight
		// 1 gives y = 2.5 and h = 1.0.
		x = myTransform.position.x;
		y = myTransform.position.y + Mathf.Abs(yAnchorOffset);
		w = myTransform.position.x;
		h = y - hitHeight * 1.5f;
	}

	//---

	public void HitRect(ref float x, ref float y, ref float w, ref float h){
		// Same segment as AttackRect but shorter: with the same numbers, h = 1.5.
		x = myTransform.position.x;
		y = myTransform.position.y + Mathf.Abs(yAnchorOffset);
		w = myTransform.position.x;
		h = y - hitHeight;
	}

	//---

	public bool IsMove {
		get {	return this.isMove;	}
	}

	public bool IsDead {
		get {	return this.isDead;	}
	}

	public int KillFloor {
		get {	return this.mKillFloor;	}
	}

	public bool IsItemKill {
		get {	return this.isItemKill;	}
	}

	public int MaxHitPoint {
		get {	return this.mMaxHitPoint;	}
	}
	public int HitPoint {
		get {	return this.mHitPoint;	 }
	}

	void Awake (){
		// Caches components used every frame, then builds the effects and loads the sound clips;
		// the SE name fields must be set before Awake runs.
		if (myTransform == null) {
			myTransform = transform;
		}
		if (myAnimation == null) {
			myAnimation = animation;
		}

		if(myAppData ==null){
			myAppData = ApplicationDataManager.AppData;
		}

		// 溶解
		GameObject obj = Resources.Load ("Particles/poison", typeof(GameObject)) as GameObject;
		if (obj != null) {
			GameObject effect = Instantiate (obj) as GameObject;
			if (effect != null) {
				effect.transform.parent = myTransform;
				effect.transform.localPosition = new Vector3 (0, 0, -0.1f);
				poison = effect.GetComponent<HitEffect> ();
			}
		}

		// 星
		obj = Resources.Load ("Particles/Star", typeof(GameObject)) as GameObject;
		if (obj != null) {
			GameObject effect = Instantiate (obj) as GameObject;
			if (effect != null) {
				effect.transform.parent = myTransform;
				// The star sits at -yAnchorOffset, while the other two effects sit at the
				// transform origin.
				effect.transform.localPosition = new Vector3 (0, -yAnchorOffset, -0.1f);
				star = effect.GetComponent<HitEffect> ();
			}
		}

		// きらきら
		obj = Resources.Load ("Particles/Bomb", typeof (GameObject)) as GameObject;
		if (obj != null) {
			GameObject effect = Instantiate (obj) as GameObject;
			if (effect != null) {
				effect.transform.parent = myTransform;
				effect.transform.localPosition = new Vector3 (0, 0, -0.1f);
				bomb = effect.GetComponent<HitEffect> ();
			}
		}

		// SE
		seDamage = Resources.Load("Audio/SE/" + seDamageName) as AudioClip;
		seCritical = Resources.Load("Audio/SE/" + seCriticalName) as AudioClip;
		seDead = Resources.Load("Audio/SE/" + seDeadName) as AudioClip;
		seEscape = Resources.Load("Audio/SE/" + seEscapeName) as AudioClip;
	}

	void OnDestroy (){
		myTransform = null;
		myAnimation = null;
	}

	void Update () {

		// While paused, the slow and poison timers and movement all freeze.
		if(myAppData.IsPause){
			return;
		}

		// Nothing runs before InitSetting sets isSetup, or after Dead.
		if (isSetup && !isDead) {

            // When the timer runs out, the enemy returns to idle and the net effect is removed.
            if (isSpeedDown && mSpeedDownTime > 0.0f) {
				mSpeedDownTime -= Time.deltaTime * CrazyTower.GameSpeed;
				if (mSpeedDownTime < 0.0f) {
					this.PlayAnimation ("idle", 1, WrapMode.Loop);
					isSpeedDown = false;
					if(btNetCtrl!=null){
						btNetCtrl.Exit();
						btNetCtrl = null;
					}
				}
			}

			if (isPoison) {
				mPoisonTime -= Time.deltaTime * CrazyTower.GameSpeed;
				if (mPoisonTime < 0) {
					isPoison = false;
				}
			}

			Move ();
		}
	}

	/// <summary>
	/// Clears the drop tickets, then removes the whole game object; the one-argument call below
	/// resolves to UnityEngine.Object.Destroy.
	/// </summary>
	public void Destroy()
	{
		tickets.Clear();
		Destroy(this.gameObject);
	}

	/// <summary>
	///  敵の初期位置を設定します.
	/// </summary>
	private void InitPosition()
	{
		float x, y, yOfs;
		// The enemy starts at x = 0.3 + xOffset, at entrance height plus the offsets, and at z =
		// -4.
		x = 0.3f + xOffset;
		
		// 3Dの場合は, 出入り口のさらに下に配置する
		y = FloorManager.EntranceFloorHeight + yOffset + yAnchorOffset;
		
		yOfs = 0.0f;
		// Cloud height is added only while the cloud dimension button is shown.
		if(FloorManager.Instance.CloudDimButtonDN.IsHide()) {
			yOfs = 0.0f;
		}
		else {
			yOfs = CloudLayer.Instance.GetCloudHeight();
		}
		
		myTransform.localPosition = new Vector3(x, y + yOfs, -4f);
	}

	/// <summary>
	///  ドロップを抽選します.
	/// </summary>
	private void LotteryTicket()
	{
		// Weighted draw over the four rates. Example: rates {50, 30, 0, 20} give a total of 100;
		// pos 85 falls in [80, 100), so type 3. If the total is 0, pos is 0, no bracket matches
		// and no tickets are made.
		tickets.Clear();

		int total = 0;
		for (int i = 0; i < 4; i++) {
			total += emData.TicketRate[i];
		}

		// The integer Range excludes its upper bound, hence +1: TicketMin to TicketMax inclusive.
		int count = UnityEngine.Random.Range (emData.TicketMin, emData.TicketMax + 1);
		for (int n = 0; n < count; n++) {
			int pos = UnityEngine.Random.Range (0, total);
			int range2 = 0;
			for (int i = 0; i < 4; i++) {
				int rate = emData.TicketRate [i];
				// Zero-rate types take no part of the range, so they can never be drawn.
				if (rate > 0) {
					int range1 = range2;
					range2 = range1 + rate;
					if (range1 <= pos && pos < range2) {
						DropTicket ticket = new DropTicket ();
						ticket.type = i;
						// Draws a threshold from 1 up to mMaxHitPoint - 2, so mMaxHitPoint must
						// already be set.
						ticket.hp = UnityEngine.Random.Range (1, mMaxHitPoint - 1);
						ticket.isGet = false;
						tickets.Add (ticket);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	///  敵の初期化
	/// </summary>
	public void InitSetting(EnemyData data, float rate, bool isDummy = false) {	// ok
		// オブジェクト名にレジストID情報を付与
		if (isDummy) {
			// PlayAnimation builds clip names from this object name, so the name must be set
			// before any animation plays.
			gameObject.name = "Enemy000";
		} else {
			gameObject.name = string.Format ("Enemy{0:D3}", data.PrefabId);
		}

		// メインカメラを取得
		this.cameraTransform = Camera.main.transform;

		// データを格納
		emData = data;

		// フロア１階分を移動するのに必要な移動時間値(秒指定)で、移動速度を算出
		mMoveSpeed = FloorManager.FloorHeight / emData.Speed;
		// Scales base HP by the rate and truncates. Example: 200 at rate 0.25 gives 250.
		mMaxHitPoint = mHitPoint = emData.HitPoint + (int)(emData.HitPoint * rate);
		mFloorMoveValue = 0;

		// 初期化
		InitPosition();

		// 到達場所判定用の床を初期化
		mFloor = 0;

		// 到達場所判定用の最大床を設定
		mEndFloor = FloorManager.FloorCount;

		// 到達場所判定用の最大床の高さを設定
		mEndFloorLine = FloorManager.FloorHeight * (mEndFloor + 1);
		if(MoveTowerDimension.Instance.CurrentDimension > 0)
		{
			mEndFloorLine += CloudLayer.Instance.GetCloudHeight();
		}

		// カメラの推奨移動可能範囲外に出ない場所で到達場所判定用の最大床の高さを設定
		mEndCameraLine = InputManipulation.MoveCameraMaxY;

		// 移動可否
		isMove = false;

		// 速度低下
		isSpeedDown = false;

		// 溶解
		isPoison = false;

		// 死亡
		isDead = false;

		// やられた時の床を初期化
		mKillFloor = 0;
		isItemKill = false;

		// ここまで来たら初期化完了
		isSetup = true;

		// ダミー配置時はやばい物が見えないように
		if (roots != null) {
			foreach (Transform root in roots) {
				if (root != null) {
					root.localPosition = new Vector3 (5, 0, 0); 
				}
			}
		}

		// HPが狂暴になるボーダーを計算
		float border = UnityEngine.Random.Range (emData.Anger, emData.AngerR) / 100.0f;
		angerHitPoint = (int)(mMaxHitPoint * border);

		// ドロップ抽選
		LotteryTicket ();

		// 敵出現アニメーション再生
		PlayAnimation("appear", 1.0f, WrapMode.Loop);

	}
	
	/// <summary>
	/// ボスとのバトルが引き分けで、モンスターの出現と共に無敵時間解除したときの関数.
	/// </summary>
	public void ContinueSetting()	// ok
	{
		// 初期位置を戻す
		InitPosition();

		// ボスが最初から不死身（＝引き分け）でなかったことにする
		mFloor = 0;

		// 床を進む距離をリセット
		mFloorMoveValue = 0;

		// 移動可能にする（すでにされてない状態の保証）
		isSpeedDown = false;

		isPoison = false;

		// HP, anger and drop tickets are left as they were; only the position, the floor count and
		// the status effects are reset.
		isMove = true;
	}
	
	/// <summary>
	/// 敵の移動.
	/// </summary>
	public void MoveStart()	// ok
	{
		// ボスとのバトルが始まったら移動可能にする
		isMove = true;
	}
	
	/// <summary>
	/// 敵の移動可否.
	/// </summary>
	public void MoveEnd()	// ok
	{
		// 移動不可にする
		isMove = false;
		// Clears slowing and poison as well and removes the net, so Dead, reaching the top, or an
		// external stop all end any active effect.
		isSpeedDown = false;
		if(btNetCtrl!=null){
			btNetCtrl.Exit();
			btNetCtrl = null;
		}
		isPoison = false;
	}

	/// <summary>
	/// 敵の移動.
	/// </summary>
	private void Move()	// ok
	{
		// Both branches leave the frame's y change in fMoveYValue, so the camera follows the enemy
		// up and also down during a fall.
		if (isMove) {
			Vector3 nextPosition = myTransform.localPosition;
			float fMoveYValue = 0;

			if (isFall){
				// 床を滑り落ちる速度
				float fFallSpeed = (0.98f * Time.deltaTime * CrazyTower.GameSpeed);
				nextPosition.y = Mathf.MoveTowards(nextPosition.y, this.yFall, fFallSpeed);
				
				fMoveYValue = nextPosition.y - myTransform.localPosition.y;
				// The fall ends on the first frame that moves the enemy down by less than 0.001,
				// usually the frame after it reaches yFall.
				if (fMoveYValue >= -0.001f){
					isFall = false;
					nextPosition.y = this.yFall;
					
					// 待機アニメーション
					PlayAnimation("idle", 1, WrapMode.Loop);
				}
			}
			else{

				// 床を進む速度
				float fFloorMoveSpeed = mMoveSpeed;
				// Example: base 0.5 with AngerSpeedRate 1.5 while slowed gives 0.375, before game
				// speed.
				if(this.isAnger){
					fFloorMoveSpeed *= emData.AngerSpeedRate;
				}
				if(isSpeedDown){
					fFloorMoveSpeed *= 0.5f;
				}
				fFloorMoveSpeed *= CrazyTower.GameSpeed;

				// 秒単位の床を進む距離算出
				fMoveYValue = fFloorMoveSpeed * Time.deltaTime;
				
				nextPosition.y += fMoveYValue;
				// Clamped, so the enemy stops at the cap while the floor count below keeps
				// running.
				if (nextPosition.y > this.mEndFloorLine)
				{
					// 許容場所を上回る時は、ぴったりの場所に設定
					nextPosition.y = this.mEndFloorLine;
				}
				
				// 現在歩いている床の判定
				// フロア１階移動完了してるかどうか
				mFloorMoveValue -= fMoveYValue;
				// mFloorMoveValue starts at 0, so the first moving frame already counts floor 1.
				// After that it is refilled to one FloorHeight, and each full height climbed adds
				// a floor. Example: FloorHeight 2, value 0.1 and a step of 0.3 give -0.2, then
				// ceil(0.1) = 1 floor, and the value is refilled to 2. Any overshoot is dropped.
				if (mFloorMoveValue < 0){
					// フロア１階分以上移動
					int checkFloor = (int) Mathf.Ceil(Mathf.Abs(mFloorMoveValue) / FloorManager.FloorHeight);
					
					// １階あたりの床の高さ加算を、フロア数行なう
					mFloor += checkFloor;
					
					// チュートリアル床ならば、画面をロックする
					BattleController.Instance.CheckTutorial(this.mFloor);
					
					// フロア移動完了初期化
					mFloorMoveValue = FloorManager.FloorHeight;
					
					// Passing the top floor stops the enemy and hands control back to
					// BattleController.
					if (mFloor > mEndFloor) {
						// 行けるとこまで到達したので、移動不可にする
						MoveEnd();
						
						// 敵が足を止めたので、バトル継続させる
						BattleController.Instance.BattleContinue();
					}
				}
			}
			
			// 敵の移動を反映
			myTransform.localPosition = nextPosition;

			// カメラの移動

			// カメラを移動させる
			// 敵の移動値に比例させてカメラを移動する
			// 
			// カメラ自体に移動限界地点を設けており
			// それを超えた時は、カメラの移動はしないように
			// カメラ制御スクリプトに任せる
			// 
			nextPosition = cameraTransform.localPosition;
			nextPosition.y += fMoveYValue;
			// Only the upper limit is enforced here; the rest is left to the camera's own script.
			if (nextPosition.y > mEndCameraLine)
			{
				// カメラの推奨移動可能範囲外に出ない場所まで移動させ、あとはカメラスクリプトに制御を任せる
				nextPosition.y = mEndCameraLine;
			}
			
			// カメラ移動を反映
			cameraTransform.localPosition = nextPosition;
		}
	}

	/// <summary>
	///  狂暴状態チェック
	/// </summary>
	private void CheckAnger()	// ok
	{
		// Only this method writes isAnger; once set, it stays set.
		if (!isAnger) {
			if(mHitPoint <= angerHitPoint) {
				isAnger = true;

				// 敵の色を変えて、狂暴状態を表現する
				ChangeColor(angerColor);
			}
		}
	}

	/// <summary>
	///  ドロップチェック
	/// </summary>
	private void CheckDrop()
	{
		// One hit can pass several thresholds and spawn several drops in the same call.
		int ticketTotal = tickets.Count;
		for (int i = 0; i < ticketTotal; i++) {
			DropTicket ticket = (DropTicket)tickets [i];
			if (!ticket.isGet && mHitPoint <= ticket.hp) {
				// ドロップ発生
				TicketSpawner.Create (ticket.type, myTransform.position);
				
				// 回収済みとマーク
				ticket.isGet = true;
				// Writes back the changed copy; without this line the ticket would drop again on
				// every later hit.
				tickets[i] = ticket;
			}
		}
	}
	
	/// <summary>
	/// 敵が攻撃されたかどうかをチェック
	/// </summary>
	/// <returns>true: ダメージを受けた false: ダメージを受けていない</returns>
	/// <param name="value">敵のHPから引く補正前のテナント毎売上ダメージ</param>
	/// <param name="type">お店テナントタイプ</param>
	/// <param name="attackFloor">攻撃したフロア</param>
	/// <param name="isWeak">弱点属性の有無</param>
	public	bool Damage (int value, int type, int attackFloor, ref bool isWeak)	// ok
	{
		// Hits before MoveStart, after MoveEnd or after death do not count and return false.
		if (!isMove || isDead) {
			return false;
		}

		// マイナス値は無し
		if(value < 0)
		{
			return false;
		}

		//---

		// 現在のHPを格納
		int preHitPoint = mHitPoint;
		
		// 敵に、テナント毎売上値でダメージを与える
		int damage = CalcDamage (value, type, ref isWeak);
		mHitPoint -= damage;
		
		// ヒットポイントゲージを更新
		UpdateHitPointGauge(preHitPoint);
		
		// 死亡チェックほか
		if (mHitPoint <= 0) {
			// The attacking floor is saved as the kill floor for KillFloor.
			Dead (false, attackFloor);
		} else {

			// やられアニメーションを再生
			if (isWeak) {
				PlayAnimation ("critical", 1.5f, WrapMode.Once);
				BriterenSoundManager.playSe(seCritical, 1, 1, false, 1);
			} else {
				PlayAnimation ("damage", 1, WrapMode.Once);
				BriterenSoundManager.playSe(seDamage, 1, 1, false, 1);
			}

			// 狂暴状態チェック
			CheckAnger ();
		}
		

		// ドロップチェック
		CheckDrop ();

		// ダメージを受けたので、trueを返す		
		return true;
	}

	/// <summary>
	/// バトルアイテムで敵が攻撃されたかどうかをチェック
	/// </summary>
	/// <returns>true: ダメージを受けた false: ダメージを受けていない</returns>
	/// <param name="value">敵のHPから引く補正前のテナント毎売上ダメージ</param>
	public	bool ItemDamage (int value)	// ok
	{
		// Same gate as Damage, but the value is used raw: no type multiplier and no poison
		// doubling.
		if (!isMove || isDead) {
			return false;
		}
		
		// マイナス値は無し
		if(value < 0)
		{
			return false;
		}

		// 現在のHPを格納
		int preHitPoint = mHitPoint;
		
		// 敵に、値でダメージを与える
		mHitPoint -= value;

		// ヒットポイントゲージを更新
		UpdateHitPointGauge(preHitPoint);
		
		if (mHitPoint <= 0) {
			// 死亡させる
			Dead (true, -1);
		} else {
			// やられアニメーションを再生
			PlayAnimation ("critical", 1.5f, WrapMode.Once);
			BriterenSoundManager.playSe(seCritical, 1, 1, false, 1);

			// 狂暴状態チェック
			CheckAnger ();
		}

		// ボムエフェクトを爆発させる
		if (bomb != null) {
			// The bomb effect fires on every accepted item hit, killing blows included.
			bomb.Emit ();
		}

		// ドロップチェック
		CheckDrop ();

		// ダメージを受けたので、trueを返す
		return true;
	}

	
	/// <summary>
	/// 敵が倒された.
	/// </summary>
	private	void Dead (bool _isItemKill, int killFloor)	// ok
	{
		// 倒されたフラグを設定
		isDead = true;

		// バトルアイテムで倒されたかどうかを保存
		isItemKill = _isItemKill;

		// 倒された階
		mKillFloor = killFloor;

		// ポーズボタンを消して押せないようにする
		UIController.Instance.HidePauseButton(true);

		// 倒されたアニメーションを再生
		PlayAnimation ("dead", 1.0f, WrapMode.Once);
		// MoveEnd comes last, so it also clears slowing and poison on death.
		BriterenSoundManager.playSe(seDead, 1, 1, false, 1);
		
		// 敵の移動を終了
		MoveEnd ();
	}

	/// <summary>
	/// ヒットポイントゲージの表示更新.
	/// </summary>
	private void UpdateHitPointGauge(int prevHitPoint)	// ok
	{
		// HPに変化があった時のみ処理
		if (prevHitPoint != mHitPoint) {
			// A zero-damage hit leaves the gauge untouched.
			UIController.Instance.SetEnemyHpGauge(mHitPoint, mMaxHitPoint);
		}
	}
	
	/// <summary>
	/// ダメージ量を計算し、溶解効果が掛かっていれば２倍ダメージ
	/// </summary>
	/// <returns>ダメージ量</returns>
	///  <param name="industryType">ダメージを与えたテナントの属性</param>
	private int CalcDamage (int value, int industryType, ref bool isWeak)	// ok
	{
		// Example: type 1 with Food 50 gives 1.5 and counts as weak; poison doubles that to 3.0,
		// so a value of 100 deals 300. A negative rating such as -20 gives 0.8 and is not weak.
		// Types other than 1 to 4 stay at 1.0.
		float rate = 1.0f;
		switch (industryType) {
		case 1:	// 飲食
			rate += emData.Food / 100.0f;
			break;
		case 2:	// 娯楽
			rate += emData.Entertainment / 100.0f;
			break;
		case 3:	// ビジネス支援
			rate += emData.Service / 100.0f;
			break;
		case 4:	// 物販
			rate += emData.Retail / 100.0f;
			break;
		default:
			break;
		}
		isWeak = false;
		if (rate > 1.0f) {
			isWeak = true;
		}
		if (isPoison)  {
			rate *= 2;
		}

		// 小数点以下切捨て
		int damage = (int)(value * rate);
		return damage;
	}

	/// <summary>
	/// バトル続行
	/// </summary>
	public void BattleContinue()	// ok
	{
		// Runs ContinueProduction over several frames; the enemy moves again only after it ends.
		StartCoroutine(ContinueProduction());
	}

	/// <summary>
	/// バトル続行用の演出
	/// </summary>
	IEnumerator ContinueProduction()	// ok
	{
		this.PlayAnimation ("fall", 1.0f, WrapMode.Once);
		
		float yVelocity = 0.0f;
		// Same target height as InitPosition, but cloud height is added based on the current
		// dimension rather than the cloud button.
		float targetY = FloorManager.EntranceFloorHeight + yOffset + yAnchorOffset;
		if(MoveTowerDimension.Instance != null && CloudLayer.Instance != null) {
			if(MoveTowerDimension.Instance.CurrentDimension > 0) {
				targetY += CloudLayer.Instance.GetCloudHeight();
			}
		}
		
		// A higher tower gives a faster slide: 20 floors give a smooth time of 0.9 seconds.
		float smoothTime = 1.0f - FloorManager.FloorCount * 0.005f;
		float value = 0.0f;
		bool isLoop = true;
		while(isLoop){
			
			Vector3 pos = myTransform.localPosition;
	        pos.y = Mathf.SmoothDamp(pos.y, targetY, ref yVelocity, smoothTime);
			
			// Snaps to the target once the speed drops below 0.05, so an enemy already close to
			// the target stops on the first frame.
			if(yVelocity > -0.05f && yVelocity < 0.05f) {
				isLoop = false;
				pos.y = targetY;
			}
			
			value = pos.y - myTransform.localPosition.y;
			myTransform.localPosition = pos;
			
			pos = cameraTransform.localPosition;
			// The camera moves down by the same amount as the enemy each frame.
			pos.y += value;
			cameraTransform.localPosition = pos;
			
			yield return null;
		}
		
		// 通常の待機状態に戻す
		this.PlayAnimation ("idle", 1.0f, WrapMode.Loop);
	
		// Restarts the climb from the entrance with isMove set.
		ContinueSetting ();
		yield return null;
	}

	/// <summary>
	/// バトル終了処理
	/// </summary>
	///  <param name="isVictory">プレイヤーの勝利か否か</param>
	public void BattleEnd(bool isVictory)	// ok
	{
		// A victory goes straight to the result screen; otherwise the enemy plays its escape clip
		// and sound.
		if(isVictory){
			BattleController.Instance.BattleResult ();
		}else{
			// 逃げアニメーション
			PlayAnimation ("escape", 1.0f, WrapMode.Once);
			BriterenSoundManager.playSe(seEscape, 1, 1, false, 1);
		}
	}
	
	/// <summary>
	/// バトル終了時にフェードアウト処理を開始
	/// </summary>
	public void StartFadeOut()	// ok
	{
		StartCoroutine(Fade(true));
	}
	
	/// <summary>
	/// フェードアウト（フェードインはなし）
	/// </summary>
	///  <param name="isFadeOut">倒されたので、フェードアウトをするか否か</param>
	IEnumerator Fade(bool isFadeOut)	// ok 
	{
		// Fades over one real-time second, without the GameSpeed factor used elsewhere.
		float fadeTime = 1.0f;
		float deltaTime = 0.0f;
		
		if(body != null && isFadeOut) {
			while(body.color.a > 0.0f && deltaTime < fadeTime) {
				
				// The parts get the body's full color, RGB included, not just its alpha.
				Color col = body.color;
				col.a = Mathf.Lerp(1.0f, 0.0f, deltaTime / fadeTime);
				body.color = col;
				foreach(tk2dSprite sprite in parts) {
					if(sprite!=null) {
						sprite.color = col;
					}
				}
				
				deltaTime += Time.deltaTime;
				yield return null;	// dummy
			}
			// Hidden after the loop, so the enemy disappears even if the alpha never reached
			// exactly 0.
			body.Hide(true);
			foreach(tk2dSprite sprite in parts) {
				if(sprite!=null) {
					sprite.Hide(true);
				}
			}
		}
	
		// バトル終了を通知
		this.BattleEnd(true);
		
		yield return null;	// dummy
	}

	/// <summary>
	///  バトル画面の敵の画像を消す
	/// </summary>
	public void HideEnemyFoode() {
		if(BattleController.Instance != null) {
			BattleController.Instance.HideEnemyFood(true);
		}
	}
	
	/// <summary>
	///  ゲームオーバーになった時の処理
	/// </summary>
	public void GameOver() {
		
		if(BattleController.Instance != null) {
			BattleController.Instance.BattleResult();
		}
	}
	

	/// <summary>
	/// 敵の移動速度低下効果
	/// </summary>
	public void SpeedDown() {	// ok

		// A repeated call restarts the timer; GenerateNetEffect makes the net only while none
		// exists.
		if (!isMove || isDead) {
			return;
		}

		// 本速度低下フラグを立てる
		isSpeedDown = true;

		// 速度低下状態保持時間の取得
		mSpeedDownTime = emData.EffectNetTime;
		
		// 速度低下効果エフェクト生成
		GenerateNetEffect ();
		
		// やられアニメーションを再生
		PlayAnimation ("slow", 1.0f, WrapMode.Loop);
	}

	/// <summary>
	/// ネットエフェクトを生成する.
	/// </summary>
	private void GenerateNetEffect()	// ok
	{
		// The null check keeps to one net per enemy; Update and MoveEnd clear it when slowing
		// ends.
		if (btNetCtrl == null) {
			GameObject obj = Instantiate (Resources.Load ("BattleRes/BattleNet", typeof(GameObject))) as GameObject;
			if (obj != null) {
				obj.transform.parent = myTransform;
				obj.transform.localPosition = new Vector3 (0f, 0f, -1f);
				btNetCtrl = obj.GetComponent<BattleNetController> ();
				if (btNetCtrl != null) {
					btNetCtrl.Init();
				}
			}
		}
	}

	
	/// <summary>
	/// 敵が滑り落ちる.
	/// </summary>
	public void Fall()	// ok
	{
		if (!isMove || isDead) {
			return;
		}

		// すべり落ちる高さ段数を取得
		int slideDownFloorNum = emData.EffectPot;
		
		// 滑らない状態なら何もしない
		if (slideDownFloorNum <= 0) {
			return;
		}
		
		// 現在歩いている床から指定段数戻った地点を計算
		int floor = mFloor - slideDownFloorNum;
		
		// 現在歩いている床の床番号は必ず1以上なので、0以下になる時は特例処理
		if (floor < 1) {
			if (floor == 0) {
				// ギリギリ1以上になるのでその位置に
				slideDownFloorNum --;
			} else {
				// 1足りない分を補正値に足して最低限1になるように
				slideDownFloorNum += floor - 1;
			}
		}
		
		// 現在歩いている床から指定段数戻った高さ位置を指定
		float y = FloorManager.FloorHeight * slideDownFloorNum;
		// The target is measured from the current height, so it is a whole number of floors below
		// the enemy, not a fixed floor line.
		yFall = myTransform.localPosition.y - y;
		
		// 滑り落ちフラグを設定
		mFloor -= slideDownFloorNum;
		isFall = true;

		// 星エフェクトを爆発させる
		if(star != null) {
			star.Emit ();
		}

		// 滑り落ちるアニメーションを再生
		PlayAnimation ("fall", 1.0f, WrapMode.Once);
	}

	/// <summary>
	/// 溶ける.
	/// </summary>
	public void Poison()	// ok
	{
		if (!isMove || isDead) {
			return;
		}

		// 溶解状態保持時間の取得
		mPoisonTime = emData.EffectPoisonTime;
		
		// 溶解フラグを設定
		isPoison = true;

		// 溶解エフェクト
		if(poison != null) {
			poison.Emit(mPoisonTime);
		}

		// やられアニメーションを再生
		PlayAnimation ("critical", 1.0f, WrapMode.Once);
	}


	/// <summary>
	/// アニメーションを再生する.
	/// </summary>
	public	void PlayAnimation (string animName, float animSpeed = 1.0f, WrapMode mode = WrapMode.Loop)
	{
		if (myAnimation != null && !string.IsNullOrEmpty(animName)) {
			// Clips are looked up as "<anim>_<object name>". When that clip is missing or already
			// playing, the "_Enemy001" clip is tried instead. A clip that is already playing is
			// not restarted.
			string aName = string.Format ("{0:S}_{1:S}", animName, gameObject.name);
			if (myAnimation [aName] != null && !myAnimation.IsPlaying (aName)) {
				myAnimation [aName].speed = animSpeed* CrazyTower.GameSpeed;
				// wrapMode is set on the whole Animation component, not on the single clip.
				myAnimation.wrapMode = mode;
				myAnimation.Play (aName);
				currentAnimation = aName;
			}else{
				aName = string.Format ("{0:S}_Enemy001", animName);
				if (myAnimation [aName] != null && !myAnimation.IsPlaying (aName)) {
					myAnimation [aName].speed = animSpeed* CrazyTower.GameSpeed;
					myAnimation.wrapMode = mode;
					myAnimation.Play (aName);
					currentAnimation = aName;
				}
			}
		}
	}

	/// <summary>
	/// アニメーションの一時停止・解除.
	/// </summary>
	public	void PauseAnimation()
	{
		if (myAnimation [currentAnimation] != null) {
			// Flips the enabled state, so two calls return to the original state; SetPause sets it
			// directly.
			myAnimation[currentAnimation].enabled = !myAnimation[currentAnimation].enabled;
		}
	}

	/// <summary>
	/// アニメーションのポーズ解除・ポーズを行います.
	/// </summary>
	public void SetPause(bool isFlag)
	{
		if (myAnimation [currentAnimation] != null) {
			myAnimation[currentAnimation].enabled = !isFlag;
		}
	}
	
	/// <summary>
	/// 次に再生するアニメーション.
	/// </summary>
	public void NextAnimation(string animName)
	{
		// ぐるぐる目を回しながら歩いていると勘違いするのでアニメーションを修正
		if (animName == "idle" && isSpeedDown) {
			// Keeps the slow clip while slowed, so idle does not replace it.
			animName = "slow";
		}

		// 次にやってくるであろうアニメーションを再生
		PlayAnimation (animName, 1.0f, WrapMode.Loop);
	}
	
	/// <summary>
	/// 敵の色を変更する.
	/// </summary>
	private	void ChangeColor(Color col)
	{
		if(body != null) {
			body.color = col;
		}
		// The parts array is read without a null check, unlike body.
		foreach(tk2dSprite sprite in parts) {
			if(sprite!=null) {
				sprite.color = col;
			}
		}
	}
}

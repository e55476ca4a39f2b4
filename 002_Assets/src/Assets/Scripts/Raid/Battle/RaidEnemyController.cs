/*
 * Drives one raid enemy in a line that advances toward the front line in +x. Each frame
 * UpdateLocation and other callers only queue a state through RequestChangeState, and UpdateState
 * later applies it with ChangeState, which plays the animation and notifies RaidManager. Each
 * enemy's target X comes from its order among the living enemies ahead of it in
 * RaidEnemyManager.EnemyList, with one margin per slot behind the front line. AddLifeGauge must
 * run before InitSetting, and InitSetting before anything that reads raidManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RaidEnemyController : MonoBehaviour
{
	/// <summary>
	/// Speed multipliers for the visit clip in the Visit state and the walk clip in the Move state.
	/// </summary>
	public static readonly float VISIT_ANIMATION_SPEED = 4.0f;
	public static readonly float WALK_ANIMATION_SPEED = 2.0f;

	/// <summary> 死亡後の移動速度 </summary>
	public static readonly float SPEED_OF_DEAD = 1.5f;

	/// <summary> 重力加速度 </summary>
	public static readonly float GRAVITATIONAL_ACCELERATION = 5.0f;

	private PetEnemyData emData = null;

	/// <summary>
	/// Holds the mutable per-enemy values: life, current and requested state, pause, attack
	/// cooldown, knock-back timer and the velocity and timer used while dead.
	/// </summary>
	public RaidEnemyWork enemyWork = new RaidEnemyWork();


	private Transform myTransform;
	private float mMoveSpeed = 1.0f;

	private AvatarController avatarController;
	private UIEnemyLifeGauge lifeGauge;
	private Transform lifeGaugeTransform;
	public  Transform LifeGaugeTransform {
		get {
			return lifeGaugeTransform;
		}
	}
	private float animationSpeed = 1.0f;
	/// <summary>
	/// Applied as the clip speed each time the Attack state is entered; SetAttackSpeed changes it.
	/// </summary>
	private float attackSpeed = Constants.Raid.DefaultAttackSpeed;


	private bool isMeteo;

    private RaidManager raidManager;

	private Transform headTransform;

	protected void Awake() {
		if(myTransform == null) {
			myTransform = transform;
		}
		avatarController = gameObject.GetComponent<AvatarController>();
	}

	void OnDestroy() {
		myTransform = null;
	}
	
	/// <summary>
	/// Reapplying the speed every frame lets a pause from RaidManager freeze the clip without
	/// touching this object.
	/// </summary>
	protected void Update() {
		UpdateAnimation();		
	}


	public Vector3 Position {
		get {
			if(null != myTransform) {
				return myTransform.position;
			}
			return Vector3.zero;
		}
	}
	
	public Vector3 LocalPosition {
		get {
			if(null != myTransform) {
				return myTransform.localPosition;
			}
			return Vector3.zero;
		}
	}
	

	public PetEnemyData EnemyData {
		get {
			return this.emData;
		}
	}

	/// <summary>
	/// A pending Dead request already counts as dead, so order and front-enemy lookups skip this
	/// enemy before the state change is applied.
	/// </summary>
	public bool IsDeath {
		get {
			return enemyWork.state == RaidEnemyState.Dead
				|| enemyWork.state == RaidEnemyState.Terminate
				|| enemyWork.requestState == RaidEnemyState.Dead;
		}
	}


	public float LifeMax {
		get {
			return this.enemyWork.lifeMax;
		}
		set {
			this.enemyWork.lifeMax = value;
		}
	}

	public float Life {
		get {
			return this.enemyWork.life;
		}
		set {
			this.enemyWork.life = value;
		}
	}

	/// <summary>
	/// The getter reports 0 while paused. The setter pushes the value onto the current clip at
	/// once.
	/// </summary>
	public float AnimationSpeed {
		get {
			if(this.Pause) {
				return 0.0f;
			}
			return this.animationSpeed;
		}
		set {
			this.animationSpeed = value;
			this.UpdateAnimation();
		}
	}

	public bool Pause {
		get {
            // raidManager is assigned in InitSetting, which this getter relies on.
            if(raidManager.IsEnemyPause()) {
				return true; 
			}
			return enemyWork.pause;
		}
		set {
			enemyWork.pause = value;
			this.UpdateAnimation();
		}
	}


	private static bool IsFrontStacked(RaidEnemyController enemy) {
		RaidEnemyController front = RaidEnemyController.GetFrontEnemyAlive(enemy);
		if(front != null) {
			int order = 0;
			Vector3 pos = front.Position;
			// The scan ends at slot 1, so a front enemy ahead of slot 1 leaves order 0 and this
			// enemy stops only at the front line.
			for(int i = Constants.Raid.EnemyNumMax-2; 0 < i; i--) {
				if(Float.Ge(RaidEnemyController.RegularPositionX(i), pos.x)) {
					order = i+1;
					break;
				}
			}
			 
			if(Float.Ge(enemy.Position.x, RaidEnemyController.RegularPositionX(order))) {
				return true;
			}
		}
		return false;
	}

	/// <summary>今まさに動けるかどうか</summary>
	public bool CanMove() {
        if(raidManager.IsSpellProduction) {
			//魔法演出中だったら動けない
			return false;
		}
		if(IsFrontStacked(this)) {
			return false;
		}	
		int order = RaidEnemyController.GetOrderAlive(this);
		float targetPositionX = RaidEnemyController.RegularPositionX(order);

		//目的地についているなら、今は動けないということになる
		if(Float.Eq(Position.x, targetPositionX)) {
			return false;
		}
		return true;
	}

	/// <summary>今まさに攻撃できるかどうか</summary>
	public bool CanAttack() {
		if(raidManager.IsSpellProduction) {
			//魔法演出中だったら動けない
			return false;
		}
		if(0.0f < enemyWork.attackCoolTime) {
			//まだクールタイム中
			return false;
		}
		
		if(raidManager.IsGameOver()) {
			return false;
		}

		//射程に応じて、一段階前の場所にいなければならない
		int order = (int)emData.AtkR;
		if(2 <= order) {
			if(this.raidManager.IsRangedDisabled()) {
				order = 1;
			}
		}
		float targetPositionX = RaidEnemyController.RegularPositionX(order - 1);
		if(Float.Le(targetPositionX, myTransform.position.x)) {
			return true;
		}
		return false;
	}

	public bool IsTerminated() {
		return enemyWork.state == RaidEnemyState.Terminate;
	}

	public bool DispLifeGauge {
		set {
			if(lifeGauge) {
				lifeGauge.Disp = value;
			}
		}
	}

	public bool IsMeteo {
		get {
			return this.isMeteo;
		}
	}

	/// <summary>アーチエネミーかどうか</summary>
	public bool IsArchEnemy() {
		//アーチエネミー = 中ボス以上
		return (0 < this.emData.Archenemy);
	}

	public void Destroy() {
		GameObject.Destroy(gameObject);
	}

	public AvatarController GetAvatarController() {
		return this.avatarController;
	}

	/// <summary>
	/// Queued until UpdateState; a later request in the same frame replaces an earlier one.
	/// </summary>
	public void RequestChangeState(RaidEnemyState st) {
		this.enemyWork.requestState = st;
	}

	private void InitPosition() {
		myTransform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// The life gauge must be added before InitSetting, which calls lifeGauge.InitSetting, and
	/// before Visit, which positions the gauge from headTransform; a missing head part is only
	/// logged.
	/// </summary>
	public void AddLifeGauge(UIEnemyLifeGauge gauge) {
		lifeGauge = gauge;
		this.lifeGaugeTransform = gauge.transform;
		// Parenting makes the gauge follow the enemy after its one-time placement in
		// SetupLifeGaugePosition.
		lifeGaugeTransform.parent = myTransform;
		lifeGaugeTransform.localScale = Vector3.one;

		AvatarController av = this.GetAvatarController();

		GameObject headObject = av.GetParts("head");
		if(headObject != null) {
			headTransform = headObject.transform;
		}
		else {
			Debug.LogError("head parts not found");
		}
	}

	public void InitSetting(PetEnemyData data) {
        raidManager = RaidManager.Instance;

		gameObject.name = string.Format("Enemy{0:D3}", data.PetEnemyId);

		emData = data;

		mMoveSpeed = Constants.Raid.EnemyMoveSpeed;
		// Craziness serves as both the maximum and the starting life.
		LifeMax = Life = emData.Craziness;

		lifeGauge.InitSetting();
		this.InitPosition();

		enemyWork.attackCoolTime = 0.0f;

		attackSpeed = Constants.Raid.DefaultAttackSpeed;

		this.ChangeState(RaidEnemyState.VisitWait);

		this.DispLifeGauge = false;

		this.isMeteo = false;
	}

	private void SetupLifeGaugePosition() {
		// A world-space offset from the head, raised further for arch enemies; it is applied once
		// on entering Visit.
		Vector3 offset = new Vector3(-0.01f, 0.05f, -0.1f);
		if(this.IsArchEnemy()) {
			offset.y += Constants.Raid.ArchEnemyHPGaugeOffset;
		}
		lifeGaugeTransform.position = headTransform.position + offset;
	}

	public void ContinueSetting() {
		this.InitPosition();
	}	

	public void UpdateState() {
		if(RaidEnemyState.None != this.enemyWork.requestState) {
			ChangeState(this.enemyWork.requestState);
		}
	}


	public void ChangeState(RaidEnemyState newState) {
		// The request is cleared before any transition work, so a request raised during the
		// notifications below stays pending.
		enemyWork.requestState = RaidEnemyState.None;

		// Re-requesting the current state does nothing and does not restart its clip.
		if(newState == enemyWork.state) {
			return;
		}

		// The manager is told once, when the enemy leaves VisitWait.
		if(enemyWork.state == RaidEnemyState.VisitWait) {
			raidManager.OnStartFighting(this);
		}

		switch(newState) {
			case RaidEnemyState.VisitWait: {
				this.PlayAnimation("visit", 1.0f, WrapMode.Loop);
				// The visit clip is started but frozen at speed 0; entering Visit resumes it at
				// 4x.
				this.AnimationSpeed = 0.0f;
			} break;

			case RaidEnemyState.Visit: {
				this.AnimationSpeed = VISIT_ANIMATION_SPEED;
				this.SetupLifeGaugePosition();			
			} break;

			case RaidEnemyState.Wait: {
				this.PlayAnimation("wait", 1.0f, WrapMode.Loop);
				this.AnimationSpeed = 1.0f;
			} break;

			case RaidEnemyState.Move: {
				this.PlayAnimation("walk", 1.0f, WrapMode.Loop);
				this.AnimationSpeed = WALK_ANIMATION_SPEED;
			} break;

			case RaidEnemyState.Attack: {
				this.AnimationSpeed = this.attackSpeed;
				// The attack clip plays once; UpdateLocation waits until it stops playing before
				// choosing Move or Wait.
				this.PlayAnimation(emData.Motion, AnimationSpeed, WrapMode.Once);	//Motion
			} break;

			case RaidEnemyState.Dead: {
				this.DispLifeGauge = false;

				enemyWork.deadCounter = 0.0f;
				int upAngleMin = 120;
				int upAngleMax = 150;
				// 0.017453292 converts degrees to radians. The integer Random.Range excludes its
				// maximum, so the angle is 120–149°. At 120° and speed 1.5 the velocity is (-0.75,
				// 1.30), flinging the body up and backward against the direction of advance.
				float upAngleRnd = 0.017453292f * UnityEngine.Random.Range(upAngleMin, upAngleMax);
				float speedRnd = UnityEngine.Random.Range(RaidEnemyController.SPEED_OF_DEAD, RaidEnemyController.SPEED_OF_DEAD * 1.3f);
				enemyWork.velocity = new Vector2(speedRnd * Mathf.Cos(upAngleRnd), speedRnd * Mathf.Sin(upAngleRnd));

				this.AnimationSpeed = 1.0f;
				this.PlayAnimation("dead", 1.0f, WrapMode.Loop);
                raidManager.OnLotteryEnemyDrop(this);
			} break;

			case  RaidEnemyState.Terminate: {		
			} break;
		}
		enemyWork.state = newState;
	}

	private void UpdateAnimation() {
		if(this.avatarController.CurrentAnimation == null) {
			return;
		}
		this.avatarController.CurrentAnimation.speed = AnimationSpeed;
	}

	public void UpdateLocation() {
        // After game over, living attackers are sent back to Wait instead of finishing attacks.
        if (raidManager.IsGameOver() && !IsDeath && RaidEnemyState.Attack == enemyWork.state) {
            RequestChangeState(RaidEnemyState.Wait);
		}

		if(this.Pause) {
			return;
		}

		switch(enemyWork.state) {
			// The frontmost enemy starts at once. Others start once the living enemy ahead passes
			// half a margin short of slot EnemyNumMax-2. An enemy at order EnemyNumMax-1 keeps
			// waiting until its order drops.
			case RaidEnemyState.VisitWait: {
				int order = RaidEnemyManager.Instance.GetOrderAlive(this);
				if(0 == order) {
					//最前列は待つ必要がない
					RequestChangeState(RaidEnemyState.Visit);
				}
				else if(order != Constants.Raid.EnemyNumMax - 1) {
					RaidEnemyController front = RaidEnemyController.GetFrontEnemyAlive(this);
					float frontPositionX = front.Position.x;
					if(Float.Gt(frontPositionX, RaidEnemyController.RegularPositionX(Constants.Raid.EnemyNumMax - 2) - Constants.Raid.EnemyMargine / 2)) {
						RequestChangeState(RaidEnemyState.Visit);
					}
				}
			} break;

			case RaidEnemyState.Visit: {
				if(false == this.animation.IsPlaying("visit")) {
					this.DispLifeGauge = true;
					RequestChangeState(RaidEnemyState.Move);
				}
			} break;

			case RaidEnemyState.Move: {
				this.Move();
			} break;

			case RaidEnemyState.Wait: {
				UpdateKnockBack();
				if(this.CanMove()) {
					RequestChangeState(RaidEnemyState.Move);
				}
				else if(this.CanAttack()) {
					RequestChangeState(RaidEnemyState.Attack);
				}
			} break;

			case RaidEnemyState.Attack: {
				UpdateKnockBack();
				if(false == this.animation.IsPlaying(emData.Motion)) {	//Motion
					if(this.CanMove()) {
						RequestChangeState(RaidEnemyState.Move);
					}
					else {
						RequestChangeState(RaidEnemyState.Wait);
					}
				}
			} break;

			// The dead body follows a ballistic arc with gravity 5 per second squared and is
			// terminated after 1 second. With vy 1.3 it peaks after 0.26 s.
			case RaidEnemyState.Dead: {
				Vector3 pos = myTransform.position;
				float dt = Time.deltaTime;
				pos.x += enemyWork.velocity.x * dt;
				pos.y += enemyWork.velocity.y * dt;
				myTransform.position = pos;

				enemyWork.velocity.y -= RaidEnemyController.GRAVITATIONAL_ACCELERATION * dt;
				enemyWork.deadCounter += dt;

				if(1.0f <= enemyWork.deadCounter) {
					RequestChangeState(RaidEnemyState.Terminate);
				}
			} break;
		}
	}

	/// <summary>
	/// Advances by mMoveSpeed × GameSpeed per second. On reaching or overshooting its slot X, the
	/// enemy snaps to it and queues Attack if in range, otherwise Wait.
	/// </summary>
	private void Move() {
		if(IsFrontStacked(this)) {
			return;
		}
		if(enemyWork.pause) {
			return;
		}

		UpdateKnockBack();

		float moveSpeed = mMoveSpeed;
		moveSpeed *= CrazyTower.GameSpeed;	//足場とのバランスを取るため
		float moveVal = moveSpeed * Time.deltaTime;	
		Vector3 pos = myTransform.position;
		pos.x += moveVal;

		int order = RaidEnemyController.GetOrderAlive(this);
		float targetPositionX = RaidEnemyController.RegularPositionX(order);
		if(Float.Le(targetPositionX, pos.x)) {	//目的地に到達したら
			pos.x = targetPositionX;
			myTransform.position = pos;
			if(this.CanAttack()) {	//attack可能なら
				RequestChangeState(RaidEnemyState.Attack);
			}
			else {
				RequestChangeState(RaidEnemyState.Wait);
			}
		}

		myTransform.position = pos;
	}

	/// <summary>
	/// Shakes the avatar root sideways by a random offset within ±0.1 × the remaining timer, so a
	/// timer of 0.5 gives ±0.05 and the shake fades out. When the timer runs out, the offset is
	/// reset to 0.
	/// </summary>
	private void UpdateKnockBack() {
		if(enemyWork.pause) {
			return;
		}

		//Waitに戻す判定
		if(Float.Le(enemyWork.knockBackTimer, 0.0f)) {
			return;
		}
		
		float offsetX = 0.0f;
		enemyWork.knockBackTimer -= Time.deltaTime;

		//ノックバック終了
		if(Float.Le(enemyWork.knockBackTimer, 0.0f)) {
			enemyWork.knockBackTimer = 0.0f;
		}
		//ノックバック計算
		else {
			float dleta = 0.1f * enemyWork.knockBackTimer;
			offsetX = UnityEngine.Random.Range(-dleta, dleta);
		}
		avatarController.RootTransform.localPosition = new Vector3(offsetX, 0.0f, 0.0f);
	}

	/// <summary>
	/// The cooldown counts down to a floor of 0 and is frozen during spell effects.
	/// </summary>
	public void UpdateAttack() {
        if(raidManager.IsSpellProduction) {
			//魔法演出中だったら動けない
			return;
		}

		if(0.0f < enemyWork.attackCoolTime) {
			enemyWork.attackCoolTime = Mathf.Max(enemyWork.attackCoolTime - Time.deltaTime, 0.0f);
		}
	}

	public void OnDamaged() {
		this.lifeGauge.Volume = enemyWork.life / enemyWork.lifeMax;
	}

	public void OnLifeZero() {
		this.RequestChangeState(RaidEnemyState.Dead);
	}

	public void PlayAnimation(	string animName,
								float animSpeed = 1.0f,
								WrapMode mode = WrapMode.Loop) {
		avatarController.PlayAnimation(animName, true, animSpeed, mode);
	}

	public void NextAnimation(string animName) {
		PlayAnimation(animName);
	}

	/// <summary>
	/// If the attack clip is already playing, the new speed is applied immediately rather than at
	/// the next attack.
	/// </summary>
	public void SetAttackSpeed(float speed) {
		attackSpeed = speed;
		if(this.avatarController.CurrentAnimation.name == this.emData.Motion) {	//Motion
			this.AnimationSpeed = speed;
		}
	}

	public void Blow() {
		enemyWork.knockBackTimer = Constants.Raid.EnemyKnockBackTime;
	}



	/// <summary>
	/// Counts the living enemies listed before this one; for a list [dead A, B, this], the order is
	/// 1. An enemy missing from the list gets the count of every living entry.
	/// </summary>
	private static int GetOrderAlive(RaidEnemyController enemy_) {
		int order = 0;
		List<RaidEnemyController> enemyList = RaidEnemyManager.Instance.EnemyList;
		foreach(RaidEnemyController elem in enemyList) {
			if(elem == enemy_) {
				break;
			}
			if(false == elem.IsDeath) {
				order++;
			}
		}
		return order; 
	}

	/// <summary>
	/// Returns the last living entry before this enemy in the list, or null if there is none.
	/// </summary>
	private static RaidEnemyController GetFrontEnemyAlive(RaidEnemyController enemy_) {
		RaidEnemyController front = null;
		List<RaidEnemyController> enemyList = RaidEnemyManager.Instance.EnemyList;
		foreach(RaidEnemyController elem in enemyList) {
			if(elem == enemy_) {
				break;
			}
			if(false == elem.IsDeath) {
				front = elem;
			}
		}
		return front;
	}

	public static float RegularPositionX(int order) {	
		return (RaidEnemyController.FrontLine() - order * Constants.Raid.EnemyMargine);
	}

	private static float FrontLine() {
		return RaidBattleController.Instance.GetFrontLineX();
	}
}

/*
 * Drives the monster's legacy Animation component: it plays, pauses and swaps clips, with the
 * changes triggered by animation events and a random timer. Awake records every clip name and
 * builds four "walk_" and four "wait_" names. UpdateAnimation, called from outside, counts down a
 * 3–5 second timer. When the timer runs out, it reserves a clip picked from the controller's move
 * flag and tension, and switches the wrap mode to Clamp. The EndPoint event then plays the
 * reserved clip. Pause forces the effective speed to zero while keeping the stored speed.
 */
using UnityEngine;
using System;
using System.Collections;

public class MonsterAnimation: MonoBehaviour {
	#region private member variables
	//---------------------------------------------------
	private Animation myAnimation;
	private MonsterController mMonsterCtrl;
	private ArrayList mAnimationNameList = new ArrayList();
	private ArrayList mMoveAnimationList = new ArrayList();
	private ArrayList mIdleAnimationList = new ArrayList();
	private string currentAnimation = string.Empty;
	private string mReservedAnimationName = string.Empty;
	private bool isReserved;
	private bool isSetup = false;
	
	/// <summary>
	/// Seconds left before UpdateAnimation reserves a random clip; PlayAnimation and a same-name
	/// ReserveAnimation reset it to 3–5.
	/// </summary>
	private float mDeltaTime;
	//---------------------------------------------------
	#endregion
	
	#region public member variables
	//---------------------------------------------------
	public Callback onThrowBullet;
	
	private float animationSpeed;
	private bool isPause = false;
	//---------------------------------------------------
	#endregion
	
	#region public member functions
	//---------------------------------------------------
	public ArrayList AnimationNameList {
		get {
			return this.mAnimationNameList;
		}
	}
	
	void Awake() {
		this.myAnimation = this.animation;
		foreach(AnimationState state in this.myAnimation) {
			if(state != null) {
				this.mAnimationNameList.Add(state.name);
			}
		}
		for(int i=0; i<4; i++) {
			this.mMoveAnimationList.Add("walk_" + i);
			this.mIdleAnimationList.Add("wait_" + i);
		}
		this.isSetup = true;
	}
	
	public Animation GetAnimation() {
		return this.myAnimation;
	}

	public bool Pause {
		get {
			return isPause;
		}
		// Pushes the speed straight onto the current clip so pausing or resuming takes effect at
		// once, not only at the next PlayAnimation.
		set {
			isPause = value;
			if (!string.IsNullOrEmpty(this.currentAnimation)) {
				this.myAnimation[this.currentAnimation].speed = this.AnimationSpeed;	
			}
		}
	}
	
	public float AnimationSpeed {
		set {
			animationSpeed = value;
		}
		get {
			return isPause ? 0.0f : animationSpeed;
		}
	}


	//---------------------------------------------------
	public void SetupController(MonsterController ctrl) {
		this.mMonsterCtrl = ctrl;
	}

	// 이동 el 플레그 제어
	public void MoveFlag(int value) {
		if(this.mMonsterCtrl != null) {
			// Any nonzero event argument means moving; only the moving case blends in "move".
			this.mMonsterCtrl.IsMove = (value == 0) ? false : true;
			if(this.mMonsterCtrl.IsMove) {		
				this.myAnimation.Blend("move");				
			}
		}
	}
	
	// 애니 이벤트 - 시작점 대기
	public void EndPoint() {
		// 예약된 액션이 있으면 수행
		if(this.isReserved) {
			// The reserved clip plays with the defaults, Loop at speed 1, and that resets the
			// timer. The flag is cleared afterwards, so UpdateAnimation starts counting again.
			this.PlayAnimation(this.mReservedAnimationName);
			this.isReserved = false;
		}
	}
	
	// 애니 이벤트 - 화살을 던짐
	public void ThrowBullet() {
		if(this.onThrowBullet != null) {
			this.onThrowBullet();
		}
	}
	
	// 애니 이벤트 - 시작점에서 폭행
	public void Blow() {
		this.myAnimation.Blend("move");
	}
	
	public void PlayAnimation(string name, WrapMode mode = WrapMode.Loop, float animationSpeed_ = 1.0f) {
		// The name must be a clip on this Animation, because the indexer result is used directly.
		if(this.myAnimation != null && !string.IsNullOrEmpty(name)) {
			this.StopAnimation();
			// This is stored before AnimationSpeed is read, so a paused monster still gets speed
			// 0, and the new speed applies once it is unpaused.
			this.animationSpeed = animationSpeed_;
			this.myAnimation.wrapMode = mode;
			this.myAnimation[name].speed = this.AnimationSpeed;
			this.myAnimation.Play(name);
			this.currentAnimation = name;
			this.mDeltaTime = UnityEngine.Random.Range(3.0f, 5.0f);
		}
	}
	
	public void StopAnimation() {
		if(this.myAnimation != null && this.myAnimation.isPlaying) {
			this.myAnimation.Stop();
		}
	}
	
	public void UpdateAnimation() {
		// 애니가 예약되어있는지 확인
		if(this.isSetup && this.isReserved == false) {
			this.mDeltaTime -= Time.deltaTime;
			if(this.mDeltaTime < 0.0f) {
				this.ReserveAnimation(this.RandomAnimation());
			}
		}
	}
	
	public void ReserveAnimation(string name) {
		// Reserving the clip already playing just restarts the timer. Otherwise, Clamp stops the
		// current clip at its end instead of looping it.
		if(this.currentAnimation == name) {
			this.mDeltaTime = UnityEngine.Random.Range(3.0f, 5.0f);
		}
		else {
			this.mReservedAnimationName = name;
			this.isReserved = true;
			this.myAnimation.wrapMode = WrapMode.Clamp;
		}
	}
	
	public void InsertAnimation(string name) {
		// Plays name once with Clamp, then reserves the previous clip so it resumes when EndPoint
		// fires.
		string old = this.currentAnimation;
		this.PlayAnimation(name, WrapMode.Clamp);
		this.ReserveAnimation(old);
	}
	//---------------------------------------------------
	#endregion
	
	//---------------------------------------------------
	private string RandomAnimation() {
		string name = string.Empty;
		
		bool flag = false;
		int tension = 0;
		if(this.mMonsterCtrl != null) {
			flag = this.mMonsterCtrl.IsMove;
			tension = this.mMonsterCtrl.Tension;
		}
		if(flag) {
			// Tension indexes four-entry lists, so it must be 0–3. With no controller, flag is
			// false and tension 0, which gives "walk_0".
			name = (string)this.mIdleAnimationList[tension];
		}
		else {
			name = (string)this.mMoveAnimationList[tension];
		}
		return name;
	}
	
	// 애니메이션 타임 구함.
	public float AnimationTime(string _name) {
		if(this.myAnimation != null)
			return this.myAnimation[_name].length;
		return 0.0f;
	}
	//---------------------------------------------------
	#region callback delegates
	//---------------------------------------------------
	public delegate void Callback();
	//---------------------------------------------------
	#endregion

	public bool IsWaiting() {
		return this.currentAnimation.StartsWith("wait");
	}
	public bool IsWalking() {
		return this.currentAnimation.StartsWith("walk");
		
	}
}

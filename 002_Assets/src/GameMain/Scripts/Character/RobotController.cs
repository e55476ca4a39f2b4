/*
 * Drives a helper robot's idle and throwing animations and its bullet spawning during battle.
 * InitSetting must run first, because Update does nothing until isSetup is set. BattleSetting
 * moves the robot forward and enables Battle, and when battle mode ends Update calls BattleEnd to
 * restore the idle pose. Each frame outside pause it rescales the current animation to
 * CrazyTower.GameSpeed and, in battle, starts the throw when its y position falls inside the
 * enemy's attack range.
 */
using UnityEngine;

public class RobotController : MonoBehaviour {
	private const float FixedStatus = 9f;
	private const int FixedDamage = 10;

	private int mFloor = 0;
	private Transform myTransform;
	private Animation myAnimation;
	private ApplicationData myAppData;
	
	private AnimationState currentAnimation = null;
	private float currentAnimationSpeed = 1f;
	private float preGameSpeed = 0;
	private float attackAnimSpeed = 1;
	private int btState = 0;
	
	private bool isSetup = false;
	private bool isBattle = false;

	private void Awake() {
		myTransform = transform;
		myAnimation = animation;
		myAppData = ApplicationDataManager.AppData;
	}

	/// <summary>
	/// Off-screen robots stop animating; PlayAnimation turns the component back on.
	/// </summary>
	private void OnBecameVisible() {
		if(myAnimation != null){
			myAnimation.enabled = true;
		}
	}
	
	private void OnBecameInvisible() {
		if(myAnimation != null){
			myAnimation.enabled = false;
		}
	}

	private void Update () {
		//ããã¢ã®çæã¯åæåå¦çãä¸åº¦ã§ãæå¹ã«ãªã£ã¦ããªãä¸ãã
		if(myAppData.IsPause)
		{
			return;
		}

		if(isSetup){
			if(myAppData.IsBattleMode()){
				// ã¢ã¼ã·ã§ã³å¦ç
				UpdateAnimation();
				
				if(isBattle) {
					// ãããæå ±å¦çï¼è¡çªå¤å®ï¼
					Battle();
				}
			}else{
				if(isBattle){
					BattleEnd();
				}
			}
		}
	}

	// ã¢ã¼ã·ã§ã³é¢ä¿
	private void UpdateAnimation()
	{
		// Speed is rescaled only when GameSpeed changes, starting from the stored base speed: with
		// base 2 and GameSpeed 1.5 the clip runs at 3, without compounding.
		if(myAnimation.enabled && currentAnimation != null && currentAnimation.enabled ){
			if(preGameSpeed != CrazyTower.GameSpeed){
				currentAnimation.speed = currentAnimationSpeed * CrazyTower.GameSpeed;
				preGameSpeed = CrazyTower.GameSpeed;
			}
		}
	}

	// å¤è£æå ±ã®åæå
	public void InitSetting(int floor)
	{
		mFloor = floor;

		myTransform.localPosition = new Vector3(-0.37f, 0.05f, -0.1f);
		PlayAnimation("Robo_wait", 1, WrapMode.Loop);
		attackAnimSpeed = 2f;

		isSetup = true;
	}

	public void BattleSetting()
	{
		// Has no effect on its own until InitSetting has run, because Update only calls Battle
		// once isSetup is true.
		Vector3 pos = myTransform.localPosition;
		pos.x = -0.25f;
		myTransform.localPosition = pos;
		PlayAnimation("Robo_wait", 1, WrapMode.Loop);
		
		isBattle = true;
	}

	public void BattleEnd()
	{
		myTransform.localPosition = new Vector3(-0.37f, 0.05f, -0.1f);
		PlayAnimation("Robo_wait", 1, WrapMode.Loop);

		isBattle = false;
	}
	
	// =================================
	// ãããå¦ç	
	// =================================
	private void Battle()
	{
		EnemyController enemy = BattleController.Instance.Enemy;
		if(enemy == null) return;

		// æ­»äº¡ã¢ã¼ã·ã§ã³
		if(enemy.IsDead){
			// btState 1 means the throw motion is active; when the enemy dies the robot returns to
			// idle once.
			if(btState == 1){
				PlayAnimation("Robo_wait", 1f, WrapMode.Loop);
				btState = 0;
			}
		}else{
			// ç§»åä¸­ã®ã¿ãããå¯è½
			if(enemy.IsMove == false) return;
			
			//å½ãå¤å®
			float t =0;
			float bottom =0;
			float west =0;
			float east =0;
			enemy.AttackRect(ref t,ref bottom,ref west,ref east);

			Vector3 pos= myTransform.position;
			string motionStr = "Robo_throw";
			if(btState == 0){
	        	// The throw starts only when y lies between east and bottom, inclusive.
	        	if(pos.y <= bottom && pos.y >= east){
					PlayAnimation(motionStr, attackAnimSpeed,WrapMode.Once);
					btState = 1;
				}
			}else if(btState == 1){
				// Out of range, the robot waits for the current throw to finish before idling; in
				// range, it replays the one-shot throw each time the last one ends.
				if(pos.y >= bottom || pos.y <= east){
	           		if(!myAnimation.IsPlaying(motionStr)){
						PlayAnimation("Robo_wait", 1f, WrapMode.Loop);
						btState = 0;
					}
				}else{
					if(!myAnimation.IsPlaying(motionStr)){
						PlayAnimation(motionStr, attackAnimSpeed,WrapMode.Once);
					}
				}
			}
		}
	}

    private void ThrowBullet()
    {
        // Spawns nothing while paused; the sound plays only when the spawned object carries a
        // BulletController.
        if (myAppData.IsPause)
        {
            return;
        }

        // å¼¾æ°ä½
        GameObject obj = BulletSpawner.Create((int)BulletController.BULLET_TYPE.eNORMAL);
        if (obj != null)
        {
            // åä»ãã³ã³ãã¼ãã³ã
            BulletController bullet = obj.GetComponent<BulletController>();
            if(bullet != null)
            {
                // Uses the fixed damage of 10 and this robot's world position.
                bullet.InitSetting(mFloor, FixedDamage, myTransform.position, 1f);
				CrazyTower.PlaySE_AttackAvatar();
            }
        }
    }

    //ã¢ããªã±ã¼ã·ã§ã³ä¸æåæ­¢æã
    public void PlayAnimation(string animName, float animSpeed = 1f, WrapMode mode = WrapMode.Loop)
    {
		// åçæ¤ç¥ãåããç¶æã§æ»ãªã¤ãã¢ãã¡ã¼ã·ã§ã³ã®æå¹å
		myAnimation.enabled = true;
		// Scales by the current GameSpeed and keeps the base speed for UpdateAnimation; syncing
		// preGameSpeed stops that method from applying the same scale again.
		myAnimation[animName].speed = animSpeed * CrazyTower.GameSpeed;
		myAnimation.Play(animName);
		myAnimation.wrapMode = mode;
		
		currentAnimation = myAnimation[animName];
		currentAnimationSpeed = animSpeed;
		
		preGameSpeed = CrazyTower.GameSpeed;
    }
	// ãªãã¸ã§ã¯ãåé¤ï¼ãµã¤ãªã³ã¹ã¿ã³ã¹ã®åæ¶ãªã©ã®ãã¿ã¤ãã³ã°ã§ä½¿ç¨ã®ãã¨ï¼å¼ã³åºãå´ãå®è¡ãã¦å¼·å¶çã«ãªãã¸ã§ã¯ãåé¤ãè¡ãï¼
	public void DestroyObject() {
		// DestroyImmediate removes the object at once instead of at the end of the frame.
		DestroyImmediate(gameObject);
	}
}

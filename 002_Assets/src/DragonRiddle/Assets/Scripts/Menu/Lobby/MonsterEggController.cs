/*
 * Turns a MonsterController into an egg that sits in a monster room until it hatches. Init fills
 * mStatus from the egg data or from a saved status, loops the wait animation and registers the egg
 * with the floor's MonsterRoomController. Evolution runs EvolutionModelCreate, which spawns the
 * hatched monster, waits for it to load and then starts HatchingProduction for the hatch
 * animation, sounds and naming window. The entered name reaches GetTextDelegate, which starts the
 * monster's life and destroys the egg, and OnDestroy removes any naming window still open.
 */
using UnityEngine;
using System.Collections;

public class MonsterEggController : MonsterController
{
	private Animation mEggAnimation;
	private UIEditWindow mEditWindow;
	private MonsterController mMonsterCtrl;

	protected override void Awake()
	{
		base.Awake();

		this.mEggAnimation = myTransform.Find( "root" ).GetComponent<Animation>();
	}

	private void OnDestroy()
	{
		if ( mEditWindow != null )
		{
			// The naming window has its own GameObject, so destroying it here stops it from
			// staying on screen after the egg is gone.
			Object.Destroy(mEditWindow.gameObject);
			mEditWindow = null;
		}
	}

	//I MonsterController
	public override void Init(int floorId,int dataId,bool eclosion = false)
	{
		this.mFloorId = floorId;

		MonsterEggData eggData = MonsterEggLibrary.GetData(dataId.ToString());

		// The status id is the monster the egg hatches into, and the egg's own data id is kept
		// separately in eggId.
		this.mStatus.id = eggData.BirthMonsterID;
		this.mStatus.isEgg = true;
		this.mStatus.eggId = dataId;

		this.PlayEggAnimation( "Egg_wait", WrapMode.Loop );

		this.mRoomCtrl
			= (MonsterRoomController)FloorManager.GetFloorController(this.mFloorId);
		if ( this.mRoomCtrl != null ) {
			this.mRoomCtrl.SettingMonster(this);
		} else {
			ZDLogger.DebugLog("Missing MonsterRoom: " + this.mFloorId, ZDLogger.ELog.eError);
		}
	}

	//I MonsterController
	public override void Init(int floorId,MonsterStatus stat)
	{
		this.mFloorId = floorId;

		this.mStatus = stat;

		this.PlayEggAnimation( "Egg_wait", WrapMode.Loop );

		this.mRoomCtrl
			= (MonsterRoomController)FloorManager.GetFloorController(this.mFloorId);
		if ( this.mRoomCtrl != null ) {
			this.mRoomCtrl.SettingMonster(this);
		} else {
			ZDLogger.DebugLog("Missing MonsterRoom: " + this.mFloorId, ZDLogger.ELog.eError);
		}
	}

	// I MonsterController
	public override bool IsEvolution()
	{
		// An egg always reports that it can evolve, which here means that it can hatch.
		return true;
	}

	//I MonsterController
	public override void Evolution()
	{
		this.StartCoroutine("EvolutionModelCreate");
	}
	
	public IEnumerator EvolutionModelCreate()
	{
		GameObject obj = MonsterManager.CreateMonster(this.mFloorId,
		                                              this.mStatus.id,
		                                              true);
		if ( obj == null ) {
			yield break;
		}

		this.mMonsterCtrl = obj.GetComponent<MonsterController>();
		if ( this.mMonsterCtrl == null ) {
			yield break;
		}

		// Polls every 0.1 seconds until the spawned monster has finished loading.
		while ( this.mMonsterCtrl.IsLoading )
		{
			yield return new WaitForSeconds(0.1f);
		}

		// If the model did not load, nothing else happens: the egg keeps isEgg and stays in the
		// room.
		if ( this.mMonsterCtrl.IsModelLoad )
		{
			this.mMonsterCtrl.IsEvolving = true;
			this.mStatus.isEgg = false;

			this.StartCoroutine(this.HatchingProduction());

			// モンスターが孵化したので図鑑上で発見済みにする.
			MonsterLibrary.SetEvolvedFlag( this.mStatus.id , true );

			// MonsterRoom上にある卵をクリアする
			this.mRoomCtrl = (MonsterRoomController)FloorManager.GetFloorController(this.mFloorId);
			if( this.mRoomCtrl != null )
			{
				this.mRoomCtrl.EmptyAlertIcon();
			}
		}
	}

	private IEnumerator HatchingProduction()
	{
		// Relies on mRoomCtrl from Init and on mMonsterCtrl from EvolutionModelCreate, so it must
		// only start after a successful model load.
		UIController.Instance.HatchingMode( this.mFloorId,
		                                   this.mRoomCtrl.transform,
		                                   this.mMonsterCtrl );
		UIController.Instance.HideCloseButton( true );

		//こっち向くように
		if(this.mMonsterCtrl.IsRight()){
			this.mMonsterCtrl.Flip(false);
		}

		//たまごからモンスターがひょっこり顔を出す
		this.mMonsterCtrl.InsertAnimation( "kick" );
		//たまごが揺れる
		this.PlayEggAnimation( "Egg_hatch", WrapMode.Once );

		// The hatching sound plays one second into the egg's one-shot hatch animation, and the
		// loop below then waits for that animation to end.
		yield return new WaitForSeconds(1.0f);
		CrazyTower.PlayAudio(CrazyTower.EAudioClip.eHatching,1.0f,1.0f,false);

		//卵が終わるのをまって終了
		while ( this.mEggAnimation.isPlaying )
		{
			yield return null;
		}

		CrazyTower.PlayAudio(CrazyTower.EAudioClip.eHi,1.0f,1.0f,false);
		ZDLogger.DebugLog("Default MonsterName: " + this.mMonsterCtrl.MonsterName, ZDLogger.ELog.eNormal );

		// モンスターの命名.
		if (TutorialManager.IsLockBreeding()) {
			this.mEditWindow = UIController.Instance.CallEditWindow( "TutorialHatching",
			                                                        this.mMonsterCtrl.MonsterName,
			                                                        MonsterStatus.NameMaxLength );
		}else {
			this.mEditWindow = UIController.Instance.CallEditWindow( "Hatching",
			                                                        this.mMonsterCtrl.MonsterName,
			                                                        MonsterStatus.NameMaxLength );
		}
		// Without a window the delegate is never set, so GetTextDelegate is never called and the
		// egg is not destroyed.
		if ( this.mEditWindow != null )
		{
			this.mEditWindow.SetGetTextDelegate(new UIEditWindow.GetTextDelegate(this.GetTextDelegate));
		}

		yield return null;
	}

	private void PlayEggAnimation( string name, WrapMode mode = WrapMode.Loop )
	{
		// Without an Animation on "root" the call does nothing.
		if ( this.mEggAnimation != null ) {
			this.mEggAnimation.wrapMode = mode;
			this.mEggAnimation.Play(name);
		}
	}

	private void GetTextDelegate(string text)
	{
		if ( this.mMonsterCtrl != null ) {
			this.mMonsterCtrl.StartLiving(text);
		}
		// The egg is destroyed even if no monster controller exists, and OnDestroy then also
		// removes the naming window.
		Object.Destroy( this.gameObject );
	}
}

using UnityEngine;

public class CrazyTower : MonoBehaviour {

	static	CrazyTower		self	= null;

	public	tk2dSprite		roof		= null;
	public	tk2dSprite		genericFloor= null;
	public	tk2dSprite		entranceFloor= null;

	public	tk2dSprite		underGround	= null;

	public	AudioClip[]		audioClips	= new AudioClip[(int)EAudioClip.eMax];

	public	AudioClip		seAttackAvatar = null;

	public int FPS = 30;

	public enum EAudioClip : int {
		eHi = 0,
		eJewel,
		eEscape,
		eEvolution1,	// 進化BGM イントロ
		eEvolution2,	// 進化BGM ループ
		eHatching,		// 孵化BGM
		eMax,
	};

	int	preFloorCount	= 0;
	float	t	= 0f;
	int		count = 0;

	static private float gameSpeed = 1.0f;

	static private CrazyTower Instance
	{
		get{ return self; }
	}

	static public float GameSpeed
	{
		get{ return gameSpeed; }
		set{ gameSpeed = value; }
	}

	static public void PlaySE_AttackAvatar()
	{
		if( null != Instance ){
			BriterenSoundManager.playSe(Instance.seAttackAvatar,1f,1f,false,1);
		}
	}
	
	static public int PlayAudio(EAudioClip no,float vol=1f,float pitch=1f,bool loop=false)
	{
		if( null != Instance ){
			return BriterenSoundManager.playSe( Instance.audioClips[(int)no],vol,pitch,loop,1 );
		}
		return 0;
	}

	static public void StopAudio(int soundid,float fadetime = 0f)
	{
		if( null != Instance ){
			BriterenSoundManager.stop(soundid,fadetime);
		}
	}

	// Use this for initialization
	void Awake() 
	{
		if( null == self )
		{
			self = this;
		}

		Application.targetFrameRate = FPS;
		DontDestroyOnLoad(this);
		BriterenSoundManager.Instance.Init();

		float w=0f, h=0f;

		//Roof
		if (roof != null) {
			roof.GetMeshSize(ref w,ref h);
		} else {
			w = 1.333f;
			h = 1.183f;
		}
		FloorManager.RoofWidth = w;
		FloorManager.RoofHeight = h;

		if (genericFloor != null) {
			genericFloor.GetMeshSize(ref w,ref h);
		} else {
			w = 1.016f;
			h = 0.479f;
		}
		FloorManager.FloorWidth = w;
		FloorManager.FloorHeight = h;

        FloorManager.AvatarMoveLimit = (int)((FloorManager.FloorWidth/2.0f)*1000)/1000.0f;

		if (entranceFloor != null) {
			entranceFloor.GetMeshSize(ref w,ref h);
		} else {
			w = 1.333f;
			h = 0.729f;
		}
		FloorManager.EntranceFloorWidth = w;
		FloorManager.EntranceFloorHeight = h;

		if (underGround != null) {
			underGround.GetMeshSize (ref w, ref h);
		} else {
			w = 1.341f;
			h = 1.3f;
		}
		FloorManager.UnderGroundWidth = w;
		FloorManager.UnderGroundHeight = h;
	}

	void OnDestroy()
	{
		self	= null;
	}
	
	void OnLevelWasLoaded(int level){
		Resources.UnloadUnusedAssets();
		preFloorCount	= 0;
		switch (level) {
		case 2:
				UIMenuBar.Instance.InitCoinMove();
				break;
		case 3:
				Application.LoadLevel(1);
				break;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		switch(Application.loadedLevel ){
			case 2:
					if (FloorManager.FloorCount != preFloorCount)
					{
						if(FloorManager.Instance != null)
							FloorManager.Instance.UpdateRank();
						preFloorCount	= FloorManager.FloorCount;
					}
					break;
		}

		t	+= Time.deltaTime;
		count++;
		if(t >= 1f){
			t = 0f;
			count = 0;
		}
	}

	public static void OpenURL_MoreGames()
	{
		Application.OpenURL("http://mobile.games.example/");
	}

	public static void OpenURL_Review()
	{
		Application.OpenURL("market://details?id=com.example.tower");
	}

	public static void OpenURL_UpdateApp()
	{
		Application.OpenURL("market://details?id=com.example.tower");
	}

	public static bool IsLowSpecModel()
	{
#if !UNITE_TO_K2
		if(	UIJewelMenuController.Instance != null && 
			UIJewelMenuController.Instance.isDebug == true)
			return false;
#endif
		return false;
	}
}

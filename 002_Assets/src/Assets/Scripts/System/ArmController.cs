/*
 * Drives an arm sprite rig in three ways. It keeps a hit flag that HitEvent sets and Reset clears.
 * It plays animation clips at a speed scaled by the global game speed. It swaps sprites to follow
 * two upgrade levels held in the shared application data. CheckUpgrade runs in Start and on every
 * Update, compares cached levels with the current ones, and on a change rebuilds sprite ids from
 * each sprite's own name plus the new level. Animation is switched off while the renderer is
 * invisible.
 */
using UnityEngine;

public class ArmController : MonoBehaviour
{
    public  AudioClip seHit;
	public  bool      IsHit { get { return isHit; } }

	private bool       isHit;
	private Animation  myAnimation;
	public  tk2dSprite[] parts;
	public  tk2dSprite tank;
	private ApplicationData myAppData;
	/// <summary>
	/// The cached levels start at 0, so a nonzero level in the data triggers a sprite swap on the
	/// first check, while level 0 never does.
	/// </summary>
	private int        preChargeLevel;
	private int        preCostLevel;

	private void Awake()
	{
		if( myAnimation == null ) { myAnimation = animation; }

		myAppData = ApplicationDataManager.AppData;
	}
	private void Start()
	{
		CheckUpgrade();
	}
	private void Update()
	{
		CheckUpgrade();
	}
    public void HitEvent()
    {
        isHit = true;
		BriterenSoundManager.playSe( seHit, 1.0f, 1.0f, false, 1 );
    }
	public void Reset()
	{
		isHit = false;
	}
    public void NextAnimation(string animName)
    {
        PlayAnimation(animName, 1.0f, WrapMode.Once);
    }
    public void PlayAnimation(string animName, float animSpeed = 1.0f, WrapMode mode = WrapMode.Once)
    {
        // A clip that is already playing is left alone, so repeated calls don't restart it or
        // change its speed.
        if (myAnimation != null &&
            animName    != string.Empty &&
            myAnimation[ animName ] != null &&
            !myAnimation.IsPlaying( animName ))
        {
            myAnimation[ animName ].speed = animSpeed * CrazyTower.GameSpeed;
            myAnimation.wrapMode = mode;
            myAnimation.Play( animName );
        }
    }
	private void CheckUpgrade()
	{
		if( myAppData != null )
		{
			if( preChargeLevel != myAppData.BattleItemChargeLevel ) {
				UpgradeCharge( myAppData.BattleItemChargeLevel );
				preChargeLevel = myAppData.BattleItemChargeLevel;
			}
			if( preCostLevel != myAppData.BattleItemCostLevel ) {
				UpgradeCost( myAppData.BattleItemCostLevel );
				preCostLevel = myAppData.BattleItemCostLevel;
			}
		}
	}
	// バッテリー画像のアップグレード
	private void UpgradeCharge( int level )
	{
		foreach( tk2dSprite sp in parts )
		{
			if( sp != null ) {
				// The sprite name is followed directly by the level, so a part named "arm" at
				// level 2 looks up "arm2".
				string key  = string.Format("{0:S}{1:D}", sp.name, level);
				sp.spriteId = sp.GetSpriteIdByName(key);
			}
		}
	}
	// コストタンク画像のアップグレード
	private void UpgradeCost( int level )
	{
		if( tank != null ) {
			string key    = string.Format("{0:S}{1:D}", tank.name, level);
			tank.spriteId = tank.GetSpriteIdByName(key);
		}
	}	
	private void OnBecameVisible()
	{
		if( myAnimation != null ){ myAnimation.enabled = true; }
	}
	private void OnBecameInvisible()
	{
		if( myAnimation != null ){ myAnimation.enabled = false; }
	}
}

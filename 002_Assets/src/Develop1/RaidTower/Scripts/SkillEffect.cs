/*
 * Spawns skill effects from the RaidRes/SkillEffect prefab and sets their sprite by name. The
 * SkillEffect component then lets callers hide or show that sprite and ask whether it is hidden.
 */
using UnityEngine;
public class SkillEffectSpawner : MonoBehaviour
{
    public static SkillEffect Create( string spriteName )
    {
        Object obj = Resources.Load( "RaidRes/SkillEffect", typeof(GameObject) );
        GameObject go = Object.Instantiate( obj ) as GameObject;
        
        // Returns null when the instance is not a GameObject, so callers must check the result.
        if( go == null ) {
            return null;
        }
        
        // May be null if the prefab has no SkillEffect component; it is returned as is.
        SkillEffect effect = go.GetComponent<SkillEffect>();
        if( effect != null ) {
            effect.InitSetting( spriteName );
        }
        
        return effect;
    }
}



public class SkillEffect : MonoBehaviour
{
    public tk2dSprite sprite;
    
    private Transform trans;
    public Transform Trans { get { return trans; } }

	void Awake()
    {
        trans = gameObject.transform;
	}

    public void InitSetting( string spriteName )
    {
        // A null or empty name keeps the sprite the prefab already shows.
        if( string.IsNullOrEmpty( spriteName ) )
        {
            return;
        }
        
        sprite.spriteId = sprite.GetSpriteIdByName( spriteName );
    }
    
    public void Hide( bool isHidden )
    {
        if( sprite == null ) { return; }
        sprite.Hide( isHidden );
    }
    
    public bool IsHidden()
    {
        // With no sprite assigned it reports hidden, in line with Hide doing nothing.
        if( sprite == null ) { return true; }
        return sprite.IsHidden();
    }
}

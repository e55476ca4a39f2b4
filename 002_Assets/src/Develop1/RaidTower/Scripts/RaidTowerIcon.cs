/*
 * Shows a raid tower icon. SetTower picks the tower sprite by grade. For the low, middle and high
 * grades it also places the roof sprite at a per-grade offset and tints it by ability type. Any
 * other grade hides the roof instead.
 */
using UnityEngine;


public class RaidTowerIcon : MonoBehaviour {

	public tk2dSprite          towerIcon;
	public tk2dSprite          towerRoof;
	private static readonly string[] towerSprites = new string[]{
		"raTowerS",	//小
		"raTowerM",	//中
		"raTowerL",	//大
		"raBabel"	//高難易度
	};

	/// <summary>
	/// Indexed by grade like towerSprites but with only three entries, so only the three grades
	/// checked in SetTower may read it.
	/// </summary>
	private static readonly Vector2[] roofOffset = new Vector2[]{
		new Vector2( 0.007f,  0.055f),				//小
		new Vector2( 0.010f,  0.060f),				//中
		new Vector2( 0.010f,  0.063f),				//大
	};


	//--------------------------------------------------


	void Awake() {
		if( towerIcon == null ) {
			Debug.LogError( "Missing: towerIcon. (name=" + gameObject.name + ")" );
		}
		if( towerRoof == null ) {
			Debug.LogError( "Missing: towerRoof. (name=" + gameObject.name + ")" );
		}
	}


	public void SetTower( Constants.ERaidTowerGrade towerGrade ,Constants.EAbilityType abilityType) {
		// The grade's integer value indexes towerSprites, so the enum order must match the array
		// order.
		towerIcon.spriteId = towerRoof.GetSpriteIdByName( towerSprites[ (int)towerGrade ] );
		if( ( towerGrade == Constants.ERaidTowerGrade.eLow      )||
		    ( towerGrade == Constants.ERaidTowerGrade.eMiddle   )||   //中難易度
		    ( towerGrade == Constants.ERaidTowerGrade.eHigh     ) )  //高難易度
		{
			Vector3 pos = towerRoof.gameObject.transform.localPosition;
            pos.x   =  roofOffset[ (int)towerGrade ].x;
            pos.y   =  roofOffset[ (int)towerGrade ].y;
            
			towerRoof.gameObject.transform.localPosition = pos;
			towerRoof.color = Constants.IndustryColor.GetAbilityColor(abilityType);
		}else {
			// The legacy active property switches off only this object, not its children.
			towerRoof.gameObject.active = false;
		}
	}

}

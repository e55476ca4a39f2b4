/*
 * Describes a wearable decoration or weapon: Attach selects the slot (1 head decoration, 2 body
 * decoration, 3 right hand, 4 left hand) that AvatarData.SetupParts fills, IdReverse supplies the
 * reversed ID, and Coordinate defaults to the origin. ATTACH_TYPE repeats the attach values as int
 * constants.
 */
using UnityEngine;

public class AvatarEquipmentData : AvatarPartsData
{
	public enum EAttachParts
	{
		eNone		= 0,
		eDecoH		= 1,
		eDecoB		= 2,
		eWeaponR	= 3,
		eWeaponL	= 4,
	}
	public static class ATTACH_TYPE { public const int eHEAD = (int)EAttachParts.eDecoH, eBODY = (int)EAttachParts.eDecoB, eHAND_RIGHT = (int)EAttachParts.eWeaponR, eHAND_LEFT = (int)EAttachParts.eWeaponL; }
	
	private int attach;
	private string idReverse;
	private Vector3 coordinate = new Vector3(0f, 0f, 0f);

	public AvatarEquipmentData()
	{}

	public string IdReverse
	{
		set{ idReverse = value; }
		get{ return idReverse; }
	}

	public int Attach
	{
		set{ attach = value; }
		get{ return attach; }
	}

	public Vector3 Coordinate
	{
		set{ coordinate = value; }
		get{ return coordinate; }
	}
}

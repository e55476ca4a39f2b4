/*
 * Holds the sprite IDs that make up an avatar body: a main, secondary and reversed body ID, two
 * IDs per arm and leg, a default colour and a skin flag. AvatarData.SetupParts copies all of them
 * when a part's PartsType is 2, turning DefaultColor into the dress colour and copying
 * BodyIdReverse only when a reversed setup is requested. AvatarData.Setup copies only the body and
 * limb IDs.
 */
using UnityEngine;

public class AvatarBodyData : AvatarPartsData
{
	private string bodyId;
	private string bodyId2;
	private string bodyIdReverse;

	private string rightArmId;
	private string rightArmId2;

	private string leftArmId;
	private string leftArmId2;

	private string rightLegId;
	private string rightLegId2;

	private string leftLegId;
	private string leftLegId2;

	private Color32 defaultColor = new Color32();

	/// <summary>
	/// Kept as an int and copied unchanged into the avatar by SetupParts.
	/// </summary>
	private int isBody2SkinColor;

	public AvatarBodyData()
	{}

	public string BodyId
	{
		set{ bodyId = value; }
		get{ return bodyId; }
	}

	public string BodyId2
	{
		set{ bodyId2 = value; }
		get{ return bodyId2; }
	}

	public string BodyIdReverse
	{
		set{ bodyIdReverse = value; }
		get{ return bodyIdReverse; }
	}

	public Color32 DefaultColor
	{
		set{ defaultColor = value; }
		get{ return defaultColor; }
	}

	public string RightArmId
	{
		set{ rightArmId = value; }
		get{ return rightArmId; }
	}

	public string RightArmId2
	{
		set{ rightArmId2 = value; }
		get{ return rightArmId2; }
	}

	public string LeftArmId
	{
		set{ leftArmId = value; }
		get{ return leftArmId; }
	}

	public string LeftArmId2
	{
		set{ leftArmId2 = value; }
		get{ return leftArmId2; }
	}

	public string RightLegId
	{
		set{ rightLegId = value; }
		get{ return rightLegId; }
	}

	public string RightLegId2
	{
		set{ rightLegId2 = value; }
		get{ return rightLegId2; }
	}

	public string LeftLegId
	{
		set{ leftLegId = value; }
		get{ return leftLegId; }
	}

	public string LeftLegId2
	{
		set{ leftLegId2 = value; }
		get{ return leftLegId2; }
	}

	public int IsBody2SkinColor
	{
		set{ isBody2SkinColor = value; }
		get{ return isBody2SkinColor; }
	}
}

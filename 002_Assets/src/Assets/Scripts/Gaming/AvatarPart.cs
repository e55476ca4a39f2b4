// The game's own parts type for AvatarPartsManager.RandomParts; either hand draws from the weapon parts.
public enum AvatarPart
{
	/// <summary>
	/// Both hands have the same value, so equality and switch cannot tell them apart.
	/// </summary>
	eWeaponR = AvatarPartsData.PARTS_TYPE.eWEAPON,
	eWeaponL = AvatarPartsData.PARTS_TYPE.eWEAPON,
}

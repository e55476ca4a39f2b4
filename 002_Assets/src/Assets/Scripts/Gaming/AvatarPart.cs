// The game's own parts type for AvatarPartsManager.RandomParts (1 head, 2 body literal in the callers); either hand draws from the weapon parts.
public enum AvatarPart
{
	eWeaponR = 4,
	eWeaponL = 4,
}

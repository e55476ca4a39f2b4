// The game's own anchor of UISimpleSprite.SetTexture.
public enum EAnchor
{
	eUpper_Left,
	eUpper_Center,
	eUpper_Right,
	eMiddle_Left,
	eMiddle_Center,
	eMiddle_Right,
	eLower_Left,
	eLower_Center,
	eLower_Right,
}

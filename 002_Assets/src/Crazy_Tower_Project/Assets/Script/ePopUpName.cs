// The game's own popup numbers of UnderSpacer and RoofController.
public enum ePopUpName
{
	NextDimension,
	Bribe,
	MoveJewelPanel,
}

// The game's own popup number of the build menu; RoofController tells it apart from ePopUpName.NextDimension.
public enum eBuildMenuName
{
	Coin = 1,
}

// The game's own jewel-log reasons: the code that AddJewel hands to UpdateCoinJewel. Other callers still pass the raw numbers.
public static class PaymentHistory
{
	public enum EReason
	{
		eFloorTensionUp = 53,
		eBuyHead = 92,
		eBuyCoworkItem = 93,
		eBuyQuararixItem = 95,
		eBribe = 110,
		eMakeEgg = 310,
		eMakeEggQuararixEgg = 311,
		eDegeneration = 320,
		eDegenerationFloor2 = 321,
		eDegenerationFloor3 = 322,
	}
}

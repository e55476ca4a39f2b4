// チケットでのフロアレベルアップ1回分の記録 (UIFloorUpgradeListController の一覧の1行)
public class UpgradeFloorHistory
{
	public ShopData data;
	public int ticket;
	/// <summary>
	/// The values on each side of this one upgrade.
	/// </summary>
	public int before;
	public int after;
}

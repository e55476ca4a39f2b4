// Siaqodb entity GameTables.BattleInfoEntity: one stored row of the save database.
namespace GameTables
{
	public class BattleInfoEntity
	{
		public int OID { get; set; }
		public int mission_id;
		public int attack;
		public int win;
		public int lose;
		public int item;
		public float progress;
		public int[] crazy_menu;
	}
}

// Siaqodb entity GameTables.RaidTowerGlobalEntity: one stored row of the save database.
namespace GameTables
{
	public class RaidTowerGlobalEntity
	{
		public int OID { get; set; }
		public int index;
		public bool unlocked;
		public bool cleared;
		public int next_floor;
		public int random_seed;
	}
}

// Siaqodb entity GameTables.StoneInventoryEntity: one stored row of the save database.
namespace GameTables
{
	public class StoneInventoryEntity
	{
		public int OID { get; set; }
		public int count;
		public int used_count;
		public int stone_id;
	}
}

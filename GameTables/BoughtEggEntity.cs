// Siaqodb entity GameTables.BoughtEggEntity: one stored row of the save database.
namespace GameTables
{
	public class BoughtEggEntity
	{
		public int OID { get; set; }
		public string egg_id;
	}
}

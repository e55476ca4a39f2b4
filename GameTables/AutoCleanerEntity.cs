// Siaqodb entity GameTables.AutoCleanerEntity: one stored row of the save database.
namespace GameTables
{
	public class AutoCleanerEntity
	{
		public int OID { get; set; }
		public int floor_seq;
		public int count;
	}
}

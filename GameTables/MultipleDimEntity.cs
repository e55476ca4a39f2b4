// Siaqodb entity GameTables.MultipleDimEntity: one stored row of the save database.
namespace GameTables
{
	public class MultipleDimEntity
	{
		public int OID { get; set; }
		public int dimension_level;
		public int elv_level;
		public int slot_level;
	}
}

// Siaqodb entity GameTables.FloorEntity: one stored row of the save database.
namespace GameTables
{
	public class FloorEntity
	{
		public int OID { get; set; }
		public string floor_id;
		public int floor_seq;
		public int dimension;
		public int floor_type;
	}
}

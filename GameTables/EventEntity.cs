// Siaqodb entity GameTables.EventEntity: one stored row of the save database.
namespace GameTables
{
	public class EventEntity
	{
		public int OID { get; set; }
		public string event_id;
		public string floor_id;
		public int floor_seq;
		public int dimension;
	}
}

// Siaqodb entity GameTables.EventEntity: one stored row of the save database.
namespace GameTables
{
	public class EventEntity
	{
		public int OID { get; set; }
	}
}

// Siaqodb entity GameTables.JewelBoxEntity: one stored row of the save database.
namespace GameTables
{
	public class JewelBoxEntity
	{
		public int OID { get; set; }
		public string request_id;
		public string jewel_type;
		public string message;
		public string jewel_value;
	}
}

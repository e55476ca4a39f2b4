// Siaqodb entity GameTables.PurchasedItemEntity: one stored row of the save database.
namespace GameTables
{
	public class PurchasedItemEntity
	{
		public int OID { get; set; }
		public string item_id;
	}
}

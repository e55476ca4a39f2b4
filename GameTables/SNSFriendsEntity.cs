// Siaqodb entity GameTables.SNSFriendsEntity: one stored row of the save database.
namespace GameTables
{
	public class SNSFriendsEntity
	{
		public int OID { get; set; }
		public string sns_id;
		public int sns_type;
	}
}

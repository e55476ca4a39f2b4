// Siaqodb entity GameTables.PublicNoticeBoxEntity: one stored row of the save database.
namespace GameTables
{
	public class PublicNoticeBoxEntity
	{
		public int OID { get; set; }
		public string notice_id;
	}
}

// Siaqodb entity GameTables.URLSchemeHostEntity: one stored row of the save database.
namespace GameTables
{
	public class URLSchemeHostEntity
	{
		public int OID { get; set; }
		public string host_name;
	}
}

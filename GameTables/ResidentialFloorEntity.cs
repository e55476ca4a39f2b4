// Siaqodb entity GameTables.ResidentialFloorEntity: one stored row of the save database.
namespace GameTables
{
	public class ResidentialFloorEntity
	{
		public int OID { get; set; }
		public string avatar_name_id;
	}
}

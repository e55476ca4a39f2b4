// Siaqodb entity GameTables.AvatarEntity: one stored row of the save database.
namespace GameTables
{
	public class AvatarEntity
	{
		public int OID { get; set; }
		public string avatar_name_id = "";
		public string twitter_id = "";
		public string facebook_id = "";
		public int dimension;
		public int residential_floor;
		public int work_floor;
		public int localOrderInFloor;
	}
}

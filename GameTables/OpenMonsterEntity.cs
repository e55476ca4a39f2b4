// Siaqodb entity GameTables.OpenMonsterEntity: one stored row of the save database.
namespace GameTables
{
	public class OpenMonsterEntity
	{
		public int OID { get; set; }
		public int monster_id;
		public bool skill0;
		public bool skill1;
		public bool skill2;
		public bool skill_s;
		public bool is_open;
		public bool is_info_open;
	}
}

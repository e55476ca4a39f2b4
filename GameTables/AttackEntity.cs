// Siaqodb entity GameTables.AttackEntity: one stored row of the save database.
namespace GameTables
{
	public class AttackEntity
	{
		public int OID { get; set; }
		public int rival_id;
	}
}

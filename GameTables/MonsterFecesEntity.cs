// Siaqodb entity GameTables.MonsterFecesEntity: one stored row of the save database.
using System;

namespace GameTables
{
	public class MonsterFecesEntity
	{
		public int OID { get; set; }
		public int floor_seq;
		public int index;
		public int type;
		public int color;
		public DateTime birth_date;
		public bool is_deleted;
	}
}

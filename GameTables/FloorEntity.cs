// Siaqodb entity GameTables.FloorEntity: one stored row of the save database.
using System;

namespace GameTables
{
	public class FloorEntity
	{
		public int OID { get; set; }
		public string floor_id;
		public int floor_seq;
		public int dimension;
		public int floor_type;
		public int industry_type;
		public int level;
		public int floor_state;
		public DateTime build_end_time;
		public int disp_seq;
		public int[] item_status;
		public int[] sales;
		public DateTime[] start_time;
	}
}

// Siaqodb entity GameTables.MonsterEntity: one stored row of the save database.
using System;

namespace GameTables
{
	public class MonsterEntity
	{
		public int OID { get; set; }
		public int monster_id;
		public int floor_id;
		public int level;
		public int tension;
		public int health_point_cur;
		public int health_point_max;
		/// <summary>
		/// Stats, meal points, meal totals, evol points and floor_demol values each come as four
		/// numbered fields rather than arrays.
		/// </summary>
		public int param_0;
		public int param_1;
		public int param_2;
		public int param_3;
		public int exp;
		public int exp_total;
		public int meal_point0;
		public int meal_point1;
		public int meal_point2;
		public int meal_point3;
		public int meal_total_point0;
		public int meal_total_point1;
		public int meal_total_point2;
		public int meal_total_point3;
		public int evol_point0;
		public int evol_point1;
		public int evol_point2;
		public int evol_point3;
		/// <summary>
		/// Three skill fields plus support_skill; the larger skill list is the reserved_skill_ids
		/// array, which starts as null.
		/// </summary>
		public int skill_id0;
		public int skill_id1;
		public int skill_id2;
		public int support_skill;
		public int dream_industry;
		public int floor_demol0;
		public int floor_demol1;
		public int floor_demol2;
		public int floor_demol3;
		public int help_count;
		public int good_help_count;
		public string name;
		public bool is_egg;
		/// <summary>
		/// Every DateTime field here starts at DateTime.MinValue in a new row.
		/// </summary>
		public DateTime last_unpi_time;
		public DateTime last_tension_time;
		public DateTime birth_time;
		public DateTime break_time;
		public int egg_id;
		public bool is_login_bonus;
		public bool is_degeneration_used;
		public int[] reserved_skill_ids;
	}
}

// Siaqodb entity GameTables.AvatarEntity: one stored row of the save database.
using System;

namespace GameTables
{
	public class AvatarEntity
	{
		public int OID { get; set; }
		/// <summary>
		/// This field starts as an empty string, like the other strings up to first_name_id; the
		/// part and weapon IDs below start as null in a new row.
		/// </summary>
		public string avatar_name_id = "";
		public string twitter_id = "";
		public string facebook_id = "";
		public int dimension;
		public int residential_floor;
		public int work_floor;
		public int localOrderInFloor;
		public string avatar_id = "";
		public string name_e = "";
		public string name_j = "";
		public string name_k = "";
		public string last_name_id = "";
		public string first_name_id = "";
		public int gender;
		public int food;
		public int entertainment;
		public int service;
		public int retail;
		public int craziness;
		public int max_craziness;
		public int work_industry;
		public int favorite_industry;
		public int avatar_type;
		public int tension;
		/// <summary>
		/// A new row holds DateTime.MinValue here until a time is stored.
		/// </summary>
		public DateTime tension_time;
		public string head_id;
		public string body_id;
		public string body_id2;
		public string body_id_reverse;
		public string right_arm_id;
		public string right_arm_id2;
		public string left_arm_id;
		public string left_arm_id2;
		public string right_leg_id;
		public string right_leg_id2;
		public string left_leg_id;
		public string left_leg_id2;
		public string weapon_l;
		public string weapon_r;
		public string deco_b;
		public string deco_h;
		public string weapon_l_reverse;
		public string weapon_r_reverse;
		public string deco_b_reverse;
		public string deco_h_reverse;
		/// <summary>
		/// Stored as an int, not a bool, unlike the flag fields of the other entities.
		/// </summary>
		public int is_body2_skin_color;
		public int skin_color;
		public int dress_color;
	}
}

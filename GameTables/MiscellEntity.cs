// Siaqodb entity GameTables.MiscellEntity: one stored row of the save database.
using System;

namespace GameTables
{
	public class MiscellEntity
	{
		public int OID { get; set; }
		public bool config_music;
		public bool config_se;
		public bool config_notification1;
		public bool config_notification2;
		public bool config_notification3;
		public bool config_notification4;
		public bool is_104_user;
		public bool is_lucky_time_running;
		public bool is_reviewed;
		public float lucky_time_duration;
		public int elv_level;
		public int slot_level;
		public int weapon_level_damage;
		public int weapon_level_poison;
		public int weapon_level_sink;
		public int weapon_level_slower;
		public int energy_level_speed;
		public int jewel;
		/// <summary>
		/// Coin is stored as a float while jewel is an int, so coin values keep fractions.
		/// </summary>
		public float coin;
		public string user_uid;
		public string user_name;
		public string tower_code;
		public bool config_notification5;
		public bool config_notification6;
		public int pet_room_count;
		/// <summary>
		/// The SNS fields start as empty strings, while user_uid, user_name and tower_code start as
		/// null in a new row.
		/// </summary>
		public string facebook_id = "";
		public string facebook_name = "";
		public string twitter_id = "";
		public string twitter_name = "";
		/// <summary>
		/// Both times stay at DateTime.MinValue until set.
		/// </summary>
		public DateTime next_event_time;
		public DateTime cop_warning_time;
	}
}

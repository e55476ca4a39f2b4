/*
 * Backs up a MiscellEntity to PlayerPrefs under the key "player" as an encrypted flat string and
 * restores it again. SaveMiscell serializes with ConvertMiscellToString and encrypts through
 * EncryptController. LoadMiscell first asks EncryptController whether the stored data is loadable,
 * then decrypts and parses with ConvertStringToMiscell. Both converters share one layout: nine
 * one-character flags, seven level digits, then comma-separated jewel, coin, user_uid, user_name
 * and tower_code.
 */
using System;
using UnityEngine;
using EncryptControl;
using GameTables;

namespace MiscellBackup
{
	public class MiscellBackupController
	{
		/// <summary>
		/// Characters written for true and false flags, and the parser treats any character other
		/// than TRUE_INT as false.
		/// </summary>
		private readonly string TRUE_INT = "1";
		private readonly string FALSE_INT = "0";

		public MiscellBackupController ()
		{

		}

		public void SaveMiscell(MiscellEntity miscell)
		{
			string miscellStr = ConvertMiscellToString (miscell);
			// An empty string here means the entity was null, and then the stored backup is left
			// as it is.
			if (string.IsNullOrEmpty (miscellStr)) {
				return;
			}
			EncryptController controller = new EncryptController();
			string dataString = controller.Encrypt (miscellStr);
			PlayerPrefs.SetString ("player", dataString);
			PlayerPrefs.Save ();
		}

		public MiscellEntity LoadMiscell()
		{

			EncryptController controller = new EncryptController();
			bool isAuthenticated = controller.IsDataLoadable ();
			if (!isAuthenticated)
			{
				// When the check fails, every PlayerPrefs key is deleted, not only the backup, and
				// the deletion is saved before null is returned.
				PlayerPrefs.DeleteAll ();
                PlayerPrefs.Save ();
				return null;
			}
			string dataString = PlayerPrefs.GetString ("player");
			// An absent key returns the empty default, so having no backup yields null.
			if (string.IsNullOrEmpty (dataString)) {
				return null;
			}
			string miscellStr = controller.Decrypt (dataString);
			MiscellEntity miscell = ConvertStringToMiscell (miscellStr);
			return miscell;
		}

		private string ConvertMiscellToString(MiscellEntity miscell)
		{
			string returnString = string.Empty;
			if(miscell == null)return returnString;
			try
			{
				if(miscell.config_music)
				{
					returnString = TRUE_INT;
				}
				else
				{
					returnString = FALSE_INT;
				}

				if(miscell.config_se)
				{
					returnString += TRUE_INT;
				}
				else
				{
					returnString += FALSE_INT;
				}
				
				if(miscell.config_notification1)
				{
					returnString += TRUE_INT;
				}
				else
				{
					returnString += FALSE_INT;
				}
				
				if(miscell.config_notification2)
				{
					returnString += TRUE_INT;
				}
				else
				{
					returnString += FALSE_INT;
				}
				
				if(miscell.config_notification3)
				{
					returnString += TRUE_INT;
				}
				else
				{
					returnString += FALSE_INT;
				}
				
				if(miscell.config_notification4)
				{
					returnString += TRUE_INT;
				}
				else
				{
					returnString += FALSE_INT;
				}

				if(miscell.is_104_user)
				{
					returnString += TRUE_INT;
				}
				else
				{
					returnString += FALSE_INT;
				}

				if(miscell.is_lucky_time_running)
				{
					returnString += TRUE_INT;
				}
				else
				{
					returnString += FALSE_INT;
				}
				
				if(miscell.is_reviewed)
				{
					returnString += TRUE_INT;
				}
				else
				{
					returnString += FALSE_INT;
				}

				// Each level is appended as its plain digits with no separator. The parser's
				// single-character positions 9 to 15 line up only when every level is between 0
				// and 9.
				returnString += miscell.elv_level.ToString();
				returnString += miscell.slot_level.ToString();
				returnString += miscell.weapon_level_damage.ToString();
				returnString += miscell.weapon_level_poison.ToString();
				returnString += miscell.weapon_level_sink.ToString();
				returnString += miscell.weapon_level_slower.ToString();
				returnString += miscell.energy_level_speed.ToString();

				// Example: all flags on except is_reviewed, levels 1,2,3,1,1,1,4, jewel 50 and
				// coin 120.7 give "111111110" + "1231114" + ",50,120,uid,name,code". The int cast
				// truncates coin toward zero.
				returnString += ","+ miscell.jewel.ToString() + ","
					+ ((int) miscell.coin).ToString() + ","
						+ miscell.user_uid + ","
							+ miscell.user_name + "," 
								+ miscell.tower_code;
			}
			catch(Exception)
			{
				//Switch off this exception so it won't bother the user
			}
			
			return returnString;
		}
		
		
		private MiscellEntity ConvertStringToMiscell(string miscStr)
		{
			
			if(string.IsNullOrEmpty(miscStr))return null;
			MiscellEntity miscell = new MiscellEntity();
			try
			{
				// The first nine characters are read as flags at fixed positions, in the order
				// ConvertMiscellToString wrote them.
				if(miscStr.Substring(0,1) == TRUE_INT)
				{
					miscell.config_music = true;
				}
				else
				{
					miscell.config_music = false;
				}
				
				if(miscStr.Substring(1,1) == TRUE_INT)
				{
					miscell.config_se = true;
				}
				else
				{
					miscell.config_se = false;
				}
				
				if(miscStr.Substring(2,1) == TRUE_INT)
				{
					miscell.config_notification1 = true;
				}
				else
				{
					miscell.config_notification1 = false;
				}
				
				if(miscStr.Substring(3,1) == TRUE_INT)
				{
					miscell.config_notification2 = true;
				}
				else
				{
					miscell.config_notification2 = false;
				}
				
				if(miscStr.Substring(4,1) == TRUE_INT)
				{
					miscell.config_notification3 = true;
				}
				else
				{
					miscell.config_notification3 = false;
				}
				
				if(miscStr.Substring(5,1) == TRUE_INT)
				{
					miscell.config_notification4 = true;
				}
				else
				{
					miscell.config_notification4 = false;
				}

				if(miscStr.Substring(6, 1) == TRUE_INT)
				{
					miscell.is_104_user = true;
				}
				else
				{
					miscell.is_104_user = false;
				}

				if(miscStr.Substring(7, 1) == TRUE_INT)
				{
					miscell.is_lucky_time_running = true;
				}
				else
				{
					miscell.is_lucky_time_running = false;
				}
				
				if(miscStr.Substring(8, 1) == TRUE_INT)
				{
					miscell.is_reviewed = true;
				}
				else
				{
					miscell.is_reviewed = false;
				}

				miscell.elv_level = System.Int32.Parse(miscStr.Substring(9,1));
				miscell.slot_level = System.Int32.Parse(miscStr.Substring(10,1));
				miscell.weapon_level_damage = System.Int32.Parse(miscStr.Substring(11,1));
				miscell.weapon_level_poison = System.Int32.Parse(miscStr.Substring(12,1));
				miscell.weapon_level_sink = System.Int32.Parse(miscStr.Substring(13,1));
				miscell.weapon_level_slower = System.Int32.Parse(miscStr.Substring(14,1));
				miscell.energy_level_speed = System.Int32.Parse(miscStr.Substring(15,1));

				// Splitting on commas leaves the flag and level prefix in components[0], so the
				// trailing fields start at index 1. For the example above, components is [prefix,
				// 50, 120, uid, name, code].
				string[] components = miscStr.Split(',');

				miscell.jewel = System.Int32.Parse(components[1]);
				// coin was written as an integer, so float.Parse gives back a whole number.
				miscell.coin = float.Parse(components[2]);
				miscell.user_uid = components[3];
				miscell.user_name = components[4];
				miscell.tower_code = components[5];
					
				
			}
			catch(Exception)
			{
				//Switch off this exception so it won't bother the user
			}
			
			// If parsing throws partway, the fields set before the failure are kept, the rest keep
			// MiscellEntity's defaults, and this partly filled entity is still returned.
			return miscell;
		}
	}
}

/*
 * Keeps backups of monster data in Unity PlayerPrefs as encrypted text. Each save method flattens
 * an entity into a delimited string: commas for MonsterEntity and pipes for OpenMonsterEntity. It
 * encrypts that string with a fresh EncryptController and writes it under a key built from the
 * floor id ("peer") or the monster id ("CT"). The load methods read those keys, decrypt the text
 * and parse it back field by field, so each writer and its parser must keep the same field order.
 * Loading a floor's monster first asks the encryptor whether the stored data is loadable, and
 * wipes all PlayerPrefs when it is not.
 */
using UnityEngine;
using GameTables;
using System;
using System.Collections.Generic;
using EncryptControl;
using CrazyTowerDatabase;

namespace MonsterBackup
{
   /// <summary>
   /// Holds no fields, so instances are interchangeable and every call works only through
   /// PlayerPrefs and its own EncryptController.
   /// </summary>
   public class MonsterBackupController
    {
        public MonsterBackupController()
        {
        }
        /*
       * save data.
       */
        public void SaveMonsterBackup(MonsterEntity monEntity)
        {
            // An empty result means a null entity, and nothing is written in that case.
            string backupStr = ConvertMonEntityToStr(monEntity);
            if (string.IsNullOrEmpty(backupStr))
            {
                return;
            }
            EncryptController ecrypt = new EncryptController();
            string encStr = ecrypt.Encrypt(backupStr);
            // The key depends only on floor_id, so saving another monster for the same floor
            // overwrites the earlier backup; LoadMonsterBackup builds the same key to read it.
            string keyStr = "peer" + monEntity.floor_id.ToString();
            PlayerPrefs.SetString(keyStr, encStr);
            // PlayerPrefs.Save flushes to disk now rather than waiting for the application to
            // quit.
            PlayerPrefs.Save();
        }
        /*
       * save data.
       */
        public void SaveOpenMonsterBackup(OpenMonsterEntity openMonster)
        {
            string backupStr = ConvertOpenMonEntityToStr(openMonster);
            if (string.IsNullOrEmpty(backupStr))
            {
                return;
            }
            EncryptController ecrypt = new EncryptController();
            string encStr = ecrypt.Encrypt(backupStr);
            // Keyed by monster id; LoadOpenMonsterBackup only probes ids 0 through 29, so it does
            // not read back entries saved under other ids.
            string keyStr = "CT" + openMonster.monster_id;
            PlayerPrefs.SetString(keyStr, encStr);
            PlayerPrefs.Save();
        }



        /*
       * save data.
       */
        public void SaveOpenMonsterBackupList(List<OpenMonsterEntity> openList)
        {
             if (openList == null)
            {
                return;
            }

            // Each entry is written with SetString inside the loop, and the disk flush happens
            // once after the loop.
            for(int i=0;i<openList.Count;i++)
            {
                string backupStr = ConvertOpenMonEntityToStr(openList[i]);
                if (string.IsNullOrEmpty(backupStr))
                {
                    // A null entry serializes to an empty string and ends the whole method here,
                    // so later entries are not written and the Save below is not reached.
                    return;
                }
                EncryptController ecrypt = new EncryptController();
                string encStr = ecrypt.Encrypt(backupStr);
                string keyStr = "CT" + openList[i].monster_id;
                PlayerPrefs.SetString(keyStr, encStr);
            }
            PlayerPrefs.Save();
        }


        /*
       * load data.
       */
        public MonsterEntity LoadMonsterBackup(int floorSeq)
        {
            EncryptController ecrypt = new EncryptController();
            // When the encryptor reports that stored data cannot be loaded, every PlayerPrefs key
            // is deleted, not just this floor's, and null is returned.
            if (ecrypt.IsDataLoadable() == false)
            {
                PlayerPrefs.DeleteAll();
                return null;
            }
            string keyStr = "peer" + floorSeq.ToString();
            string data = PlayerPrefs.GetString(keyStr);
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            // The decrypted text goes to ConvertStringToMonster, which returns null only for empty
            // text; malformed text still yields an entity holding whatever fields parsed before
            // the failure.
            string backupStr = ecrypt.Decrypt(data);
            MonsterEntity monster = ConvertStringToMonster(backupStr);
            return monster;
        }

        /*
         *load all. 
         */
        public List<MonsterEntity> LoadMonsterBackupList()
        {
            List<MonsterEntity> monList = new List<MonsterEntity>();

            // Only floors 9, 8 and 7 are checked, and results are added in that order, so the list
            // holds at most three monsters with floor 9 first.
            string backup9 = PlayerPrefs.GetString("peer9", string.Empty);
            string backup8 = PlayerPrefs.GetString("peer8", string.Empty);
            string backup7 = PlayerPrefs.GetString("peer7", string.Empty);

            if (string.IsNullOrEmpty(backup9) == false)
            {
                // LoadMonsterBackup reads the key again and may wipe all PlayerPrefs if the data
                // is not loadable; the later floors then come back null, because their keys are
                // gone or the check fails again.
                MonsterEntity monster = LoadMonsterBackup(9);
                if (monster != null)
                {
                    monList.Add(monster);
                }
            }

            if (string.IsNullOrEmpty(backup8) == false)
            {
                MonsterEntity monster = LoadMonsterBackup(8);
                if (monster != null)
                {
                    monList.Add(monster);
                }
            }

            if (string.IsNullOrEmpty(backup7) == false)
            {
                MonsterEntity monster = LoadMonsterBackup(7);
                if (monster != null)
                {
                    monList.Add(monster);
                }
            }

            return monList;
        }

        /*
         *load all. 
         */
        public List<OpenMonsterEntity> LoadOpenMonsterBackup()
        {
            List<OpenMonsterEntity> openList = new List<OpenMonsterEntity>();
            // Probes keys CT0 to CT29, and missing keys give an empty string and are skipped.
            // Unlike LoadMonsterBackup, this path does not call IsDataLoadable.
            for (int i = 0; i < 30; i++)
            {
                string keyStr = "CT" + i;
                string data = PlayerPrefs.GetString(keyStr);

                if (string.IsNullOrEmpty(data) == false)
                {
                    EncryptController ecrypt = new EncryptController();
                    string decString = ecrypt.Decrypt(data);
                    OpenMonsterEntity open = ConverStringToOpenMonster(decString);
                    if (open != null)
                    {
                        openList.Add(open);
                    }
                }
            }

            return openList;
        }

        /*
         *convert string to monster data. 
         */
        private MonsterEntity ConvertStringToMonster(string monStr)
        {
            if (string.IsNullOrEmpty(monStr))
            {
                return null;
            }
            MonsterEntity monEntity = new MonsterEntity();
            // A parse error or a short array stops filling at the failing field; the exception is
            // swallowed and the partly filled entity is still returned.
            try
            {
                // Expected layout, matching ConvertMonEntityToStr: 35 integer fields at indexes 0
                // to 34, then the name, then the egg flag and four DateTime binaries as the last
                // five fields.
                string[] strList = monStr.Split(',');
                monEntity.monster_id = int.Parse(strList[0]);
                monEntity.floor_id = int.Parse(strList[1]);
                monEntity.level = int.Parse(strList[2]);
                monEntity.tension = int.Parse(strList[3]);
                monEntity.health_point_cur  = int.Parse(strList[4]);
                monEntity.health_point_max = int.Parse(strList[5]);
                monEntity.param_0 = int.Parse(strList[6]);
                monEntity.param_1 = int.Parse(strList[7]);
                monEntity.param_2 = int.Parse(strList[8]);
                monEntity.param_3 = int.Parse(strList[9]);
                monEntity.exp = int.Parse(strList[10]);
                monEntity.exp_total = int.Parse(strList[11]);
                monEntity.meal_point0 = int.Parse(strList[12]);
                monEntity.meal_point1 = int.Parse(strList[13]);
                monEntity.meal_point2 = int.Parse(strList[14]);
                monEntity.meal_point3 = int.Parse(strList[15]);
                monEntity.meal_total_point0 = int.Parse(strList[16]);
                monEntity.meal_total_point1 = int.Parse(strList[17]);
                monEntity.meal_total_point2 = int.Parse(strList[18]);
                monEntity.meal_total_point3 = int.Parse(strList[19]);
                monEntity.evol_point0 = int.Parse(strList[20]);
                monEntity.evol_point1 = int.Parse(strList[21]);
                monEntity.evol_point2 = int.Parse(strList[22]);
                monEntity.evol_point3 = int.Parse(strList[23]);

                monEntity.skill_id0 = int.Parse(strList[24]);
                monEntity.skill_id1 = int.Parse(strList[25]);
                monEntity.skill_id2 = int.Parse(strList[26]);
                monEntity.support_skill = int.Parse(strList[27]);
                monEntity.dream_industry = int.Parse(strList[28]);


                monEntity.floor_demol0 = int.Parse(strList[29]);
                monEntity.floor_demol1 = int.Parse(strList[30]);
                monEntity.floor_demol2 = int.Parse(strList[31]);
                monEntity.floor_demol3 = int.Parse(strList[32]);

                monEntity.help_count = int.Parse(strList[33]);
                monEntity.good_help_count = int.Parse(strList[34]);

                // The name may itself contain commas, so it is rebuilt from every field between
                // index 35 and the last five, with count Length minus 35 minus 5. Example: the
                // name "Ab,Cd" splits into 2 parts, so the array has 42 entries and Join takes 2
                // of them starting at index 35.
                monEntity.name = string.Join(",", strList, 35, strList.Length - 40);

                // The trailing fields are indexed from the end, so they stay correct however many
                // commas the name held; any value other than "0" means egg.
                if (strList[strList.Length - 5] == "0")
                {
                    monEntity.is_egg = false;
                }
                else
                {
                    monEntity.is_egg = true;
                }

                // DateTime.FromBinary reverses the ToBinary call in the writer, restoring both the
                // ticks and the Kind.
                monEntity.last_unpi_time = DateTime.FromBinary(System.Convert.ToInt64(strList[strList.Length - 4]));
                monEntity.last_tension_time = DateTime.FromBinary(System.Convert.ToInt64(strList[strList.Length - 3]));
                monEntity.birth_time = DateTime.FromBinary(System.Convert.ToInt64(strList[strList.Length - 2]));
                monEntity.break_time = DateTime.FromBinary(System.Convert.ToInt64(strList[strList.Length - 1]));


            }
            catch (Exception e)
            {
              
            }
           
            return monEntity;
        }

        /*
        *change monster data to string.
        */
        private string ConvertMonEntityToStr(MonsterEntity monEntity)
        {
            // Returns an empty string for a null entity, which the save methods treat as nothing
            // to write.
            string str = string.Empty;
            if (monEntity == null)
            {
                return str;
            }
            try
            {
                // Field order here must match the indexes read in ConvertStringToMonster.
                str = monEntity.monster_id + ",";
                str += monEntity.floor_id + ",";
                str += monEntity.level + ",";
                str += monEntity.tension + ",";
                str += monEntity.health_point_cur + ",";
                str += monEntity.health_point_max + ",";

                str += monEntity.param_0 + ",";
                str += monEntity.param_1 + ",";
                str += monEntity.param_2 + ",";
                str += monEntity.param_3 + ",";
                str += monEntity.exp + ",";
                str += monEntity.exp_total + ",";
                str += monEntity.meal_point0 + ",";
                str += monEntity.meal_point1 + ",";
                str += monEntity.meal_point2 + ",";
                str += monEntity.meal_point3 + ",";
                str += monEntity.meal_total_point0 + ",";
                str += monEntity.meal_total_point1 + ",";
                str += monEntity.meal_total_point2 + ",";
                str += monEntity.meal_total_point3 + ",";
                str += monEntity.evol_point0 + ",";
                str += monEntity.evol_point1 + ",";
                str += monEntity.evol_point2 + ",";
                str += monEntity.evol_point3 + ",";

                str += monEntity.skill_id0 + ",";
                str += monEntity.skill_id1 + ",";
                str += monEntity.skill_id2 + ",";
                str += monEntity.support_skill + ",";
                str += monEntity.dream_industry + ",";
    

                str += monEntity.floor_demol0 + ",";
                str += monEntity.floor_demol1 + ",";
                str += monEntity.floor_demol2 + ",";
                str += monEntity.floor_demol3 + ",";
                str += monEntity.help_count + ",";
                str += monEntity.good_help_count + ",";

                string name = monEntity.name;
                // A null or empty name is written as a single space, so it loads back as " "
                // rather than as empty.
                if (string.IsNullOrEmpty(name))
                {
                    name = " ";
                }
                str += name + ",";
                // The egg flag is written as 0 or 1, and the reader treats anything but "0" as
                // true.
                int eggFlag = 0;
                if (monEntity.is_egg)
                {
                    eggFlag = 1;
                }
                str += eggFlag + ",";
                // ToBinary packs the DateTime Kind and ticks into one 64-bit value, which the
                // reader turns back with FromBinary.
                str += monEntity.last_unpi_time.ToBinary().ToString() + ",";
                str += monEntity.last_tension_time.ToBinary().ToString() + ",";
                str += monEntity.birth_time.ToBinary().ToString() + ",";
                str += monEntity.break_time.ToBinary().ToString();

            }
            catch (Exception e)
            {
                
            }
            
           
          
            return str;
        }

        /*
         *change open monster data to string.
         */
        private string ConvertOpenMonEntityToStr(OpenMonsterEntity openMon)
        {
            string str = string.Empty;
            if (openMon == null)
            {
                return str;
            }

            try
            {
                // Output is seven pipe-separated fields: the id, then 1 or 0 for skill0, skill1,
                // skill2, skill_s, is_open and is_info_open. Example: id 5 with only skill0 and
                // is_open set gives "5|1|0|0|0|1|0".
                str = openMon.monster_id.ToString()+"|";

                if (openMon.skill0)
                {
                    str += "1|";
                }
                else
                {
                    str += "0|";
                }

                if (openMon.skill1)
                {
                    str += "1|";
                }
                else
                {
                    str += "0|";
                }

                if (openMon.skill2)
                {
                    str += "1|";
                }
                else
                {
                    str += "0|";
                }

                if (openMon.skill_s)
                {
                    str += "1|";
                }
                else
                {
                    str += "0|";
                }

                if (openMon.is_open)
                {
                    str += "1|";
                }
                else
                {
                    str += "0|";
                }

                if (openMon.is_info_open)
                {
                    // The last field has no trailing pipe, so splitting the text yields exactly
                    // seven parts.
                    str += "1";
                }
                else
                {
                    str += "0";
                }
            }
            catch (Exception e)
            {

            }

            return str;
        }

        /*
       *convert string to open monster data. 
       */
        private OpenMonsterEntity ConverStringToOpenMonster(string decString)
        {
            if (string.IsNullOrEmpty(decString))
            {
                return null;
            }
            OpenMonsterEntity openEntity = new OpenMonsterEntity();
            try
            {
                // Indexes follow the writer's order; a missing field or a non-numeric id throws,
                // and the catch below stops filling at that point.
                string[] strList = decString.Split('|');

                openEntity.monster_id = int.Parse(strList[0]);
                // Any value other than "0" counts as set, matching the 1 written by
                // ConvertOpenMonEntityToStr.
                if (strList[1] == "0")
                {
                    openEntity.skill0 = false;
                }
                else
                {
                    openEntity.skill0 = true;
                }

                if (strList[2] == "0")
                {
                    openEntity.skill1 = false;
                }
                else
                {
                    openEntity.skill1 = true;
                }

                if (strList[3] == "0")
                {
                    openEntity.skill2 = false;
                }
                else
                {
                    openEntity.skill2 = true;
                }

                if (strList[4] == "0")
                {
                    openEntity.skill_s = false;
                }
                else
                {
                    openEntity.skill_s = true;
                }

                if (strList[5] == "0")
                {
                    openEntity.is_open = false;
                }
                else
                {
                    openEntity.is_open = true;
                }

                if (strList[6] == "0")
                {
                    openEntity.is_info_open = false;
                }
                else
                {
                    openEntity.is_info_open = true;
                } 
            }
            catch (Exception e)
            {
              
            }
           
            // An entity is returned even when parsing failed partway, so callers see null only for
            // empty input.
            return openEntity;
        }
    }
}

/*
 * Keeps a running tally of jewel purchases and spending, VIP visits and other player counters in
 * one stored AnalyticEntity record, and sends it to a server as JSON. SaveAnalyticEntity and
 * StoreVIPType update that record and write it back through CommitAnalyticData. SendAnalyticData
 * starts a coroutine that calls CollectAnalyticData, which builds a form from the record plus live
 * counts read from other database managers, then posts the form. Only when the post succeeds does
 * CleanAnalyticData reset the record, carrying the jewelsC pool over into a fresh one. Because the
 * record is reset only on success, a failed post leaves every counter in place to be sent with the
 * next attempt.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using GameTables;
using LitJson;
using Sqo;
using Sqo.Transactions;
using System.Collections.Generic;

/// <summary>
/// StartCoroutine is a MonoBehaviour method, so SendAnalyticData and the purchase cases of
/// SaveAnalyticEntity need this component enabled on an active GameObject to run their coroutines.
/// </summary>
public class AnalyticManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake. Later instances leave it unchanged, and OnDestroy clears
	/// it.
	/// </summary>
	public static AnalyticManager Instance = null;
	
	void Awake()
	{
		// Only the first instance claims Instance. A second instance stays alive but cannot be
		// reached through the static field.
		if (Instance == null)
		{
			Instance = this;	
		}
	}
	
	/// <summary>
	/// Returns at once. Collection happens right away when the coroutine starts, but the upload and
	/// the reset that follows it finish on later frames.
	/// </summary>
	public void SendAnalyticData()
	{
		StartCoroutine(SendAnalyticDataCoroutine());
	}
	
	/// <summary>
	/// Runs the sequence collect, post, then clean. Cleaning happens strictly after the server
	/// answers, so counters recorded while the request is in flight land in the record before it is
	/// dropped.
	/// </summary>
	private IEnumerator SendAnalyticDataCoroutine()
	{
		// Collection runs synchronously before the first yield, so the form reflects the record as
		// it stood when SendAnalyticData was called.
		WWWForm form = CollectAnalyticData(); 
		
		// A null form means there was no stored record or no miscellaneous entity, so the
		// coroutine ends without contacting the server.
		if(form == null)
		{
			yield break;
		}
		
		// Supplying a form makes WWW send a POST. Yielding on it suspends the coroutine until the
		// request completes or fails.
		WWW post = new WWW(Constants.URLs.analytic_url, form);
		yield return post;
        
		// Only an error-free response clears local data. On any error the counters stay stored and
		// are sent again, together with later activity, on the next call.
		if (post.error == null) 
		{
			CleanAnalyticData();
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Builds the upload form. It has one field named history, holding a JSON object made of
	/// counters from the stored record, live counts queried from the floor, avatar, friend,
	/// monster, stone and dimension managers, and device information. It returns null when the
	/// record or the miscellaneous entity is missing. It writes nothing back to the record itself.
	/// </summary>
	public WWWForm CollectAnalyticData()
	{
		// With no stored record the method returns before any other query is made.
		AnalyticEntity entity = CrazyTowerDatabase.AnalyticEntityManager.GetEntity();
		
		if(entity == null)
		{
			return null;
		}
		
		MiscellEntity miscellEntity = CrazyTowerDatabase.MiscellEntityManager.GetEntity();
		TutorialEntity tutorial = CrazyTowerDatabase.TutorialEntityManager.GetEntity();
		// Each manager call returns a collection, and only its Count is kept.
		int jobless = CrazyTowerDatabase.AvatarEntityManager.GetJoblessCount().Count;
		int facebookFriendCount = CrazyTowerDatabase.SNSFriendsEntityManager.GetFacebookFriendCount().Count;
		int twitterFriendCount = CrazyTowerDatabase.SNSFriendsEntityManager.GetTwitterFriendCount().Count;
		int towerFriendCount = CrazyTowerDatabase.SNSFriendsEntityManager.GetTowerFriendCount().Count;
		// Floor count plus one plus the highest dimension number. For example, 12 floors with a
		// highest dimension of 2 gives 12 + 1 + 2 = 15. This total feeds both cnt_fl and the
		// cnt_cm_fl subtraction further down.
		int entityCount = CrazyTowerDatabase.FloorEntityManager.GetEntitiesCount().Count + (1 + CrazyTowerDatabaseHelper.Instance.SelectMaxDimension());
		int residentialCount = CrazyTowerDatabase.FloorEntityManager.GetEntitiesResidentialCount().Count;
		int avatarCount = CrazyTowerDatabase.AvatarEntityManager.GetEntitiesCount().Count;
		
		// miscellEntity is dereferenced for coin, jewel and levels below, so the method stops here
		// when it is missing, after the counts above have already been queried.
		if(entity == null || miscellEntity == null)
		{
			return null;
		}
		
		// The JSON is written by hand in one pass, and key order in the output follows the call
		// order below. Each WritePropertyName must be followed by exactly one value, array or
		// object, which the LitJson writer expects.
		StringBuilder sb = new StringBuilder();
		JsonWriter writer = new JsonWriter(sb);
		writer.WriteObjectStart();
			writer.WritePropertyName("updtime");
			DateTime updTime = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
			
			// Whole seconds between DateTime.Now and 1970-01-01. Convert.ToInt64 rounds the
			// fractional part to the nearest whole number rather than truncating it.
			writer.Write(Convert.ToInt64((System.DateTime.Now - updTime).TotalSeconds));
			
			writer.WritePropertyName("coin");							// itB your_coins
			writer.Write(miscellEntity.coin);
			
			writer.WritePropertyName("app_ver");						// itB app_ver
			writer.Write(CrazyTowerDatabaseHelper.ApplicationVersion);
			
			writer.WritePropertyName("tower_cd");						// itB tower_cd
			writer.Write(CrazyTowerDatabaseHelper.UserTowerCode);
			
			writer.WritePropertyName("dev_osver");						// itB os_ver
			writer.Write(SystemInfo.operatingSystem);
			
			writer.WritePropertyName("dev_model");						// itB dev_model
			writer.Write(SystemInfo.deviceModel);
			
			// jw_by0 is left out of the JSON entirely when zero, while every other jw_by key is
			// always present. A missing jw_by0 therefore means zero.
			if(entity.jewel_buy_cat0 != 0)	//only write if !=0
			{
				writer.WritePropertyName("jw_by0");						// itB jw_by
				writer.Write(entity.jewel_buy_cat0);
			}
			
			// jw_by1 to jw_by13 carry jewel_buy_cat1 to jewel_buy_cat13. SaveAnalyticEntity raises
			// these for ids -2 to -6 and then -100 to -107, in that order.
			writer.WritePropertyName("jw_by1");							// itB jw_by
			writer.Write(entity.jewel_buy_cat1);
			
			writer.WritePropertyName("jw_by2");							// itB jw_by
			writer.Write(entity.jewel_buy_cat2);
			
			writer.WritePropertyName("jw_by3");							// itB jw_by
			writer.Write(entity.jewel_buy_cat3);
			
			writer.WritePropertyName("jw_by4");							// itB jw_by
			writer.Write(entity.jewel_buy_cat4);
			
			writer.WritePropertyName("jw_by5");							// itB jw_by
			writer.Write(entity.jewel_buy_cat5);
			
			writer.WritePropertyName("jw_by6");							// itB jw_by
			writer.Write(entity.jewel_buy_cat6);
			
			writer.WritePropertyName("jw_by7");							// itB jw_by
			writer.Write(entity.jewel_buy_cat7);
			
			writer.WritePropertyName("jw_by8");							// itB jw_by
			writer.Write(entity.jewel_buy_cat8);
			
			writer.WritePropertyName("jw_by9");							// itB jw_by
			writer.Write(entity.jewel_buy_cat9);
			
			writer.WritePropertyName("jw_by10");							// itB jw_by
			writer.Write(entity.jewel_buy_cat10);
			
			writer.WritePropertyName("jw_by11");							// itB jw_by
			writer.Write(entity.jewel_buy_cat11);
			
			writer.WritePropertyName("jw_by12");							// itB jw_by
			writer.Write(entity.jewel_buy_cat12);
			
			writer.WritePropertyName("jw_by13");							// itB jw_by
			writer.Write(entity.jewel_buy_cat13);
			
			// The jewelsC pool as it stands now. Each purchase case in SaveAnalyticEntity raises
			// it, and each spend draws it down first.
			writer.WritePropertyName("jw_cg");							// itB jw_c86
			writer.Write(entity.jewelsC);
			
			writer.WritePropertyName("jw_fr");							// itB jw_free (value is chequed in AnalyticsDataStackConverter)
			// Derived rather than read from a field: the miscellaneous total minus jewelsC. For
			// example, 120 jewels in total with 30 in jewelsC writes 90.
			writer.Write(miscellEntity.jewel - entity.jewelsC);
			
			writer.WritePropertyName("lv_elv");							// itB jelevel
			writer.Write(miscellEntity.elv_level);
			
			// From here on, each jw_...C and jw_...F pair carries the two parts AdjustJewelValues
			// split spends into. The C part is what the jewelsC pool covered at the time, and the
			// F part is the remainder.
			writer.WritePropertyName("jw_elvC");						// itB cost_elevator
			writer.Write(entity.jewel_elvC);
			
			writer.WritePropertyName("jw_elvF");						// itB cost_elevator_f
			writer.Write(entity.jewel_elvF);
			
			writer.WritePropertyName("lv_slt");							// itB jsloter
			writer.Write(miscellEntity.slot_level);
			
			writer.WritePropertyName("jw_sltC");						// itB cost_slot
			writer.Write(entity.jewel_slotC);
			
			writer.WritePropertyName("jw_sltF");						// itB cost_slot_f
			writer.Write(entity.jewel_slotF);
			
			writer.WritePropertyName("jw_exg0C");						// itB cost_xchg
			writer.Write(entity.jewel_exchange_cat0C);
			
			writer.WritePropertyName("jw_exg0F");						// itB cost_xchg_f
			writer.Write(entity.jewel_exchange_cat0F);
			
			writer.WritePropertyName("jw_exg1C");						// itB cost_xchg
			writer.Write(entity.jewel_exchange_cat1C);
			
			writer.WritePropertyName("jw_exg1F");						// itB cost_xchg_f
			writer.Write(entity.jewel_exchange_cat1F);
			
			writer.WritePropertyName("jw_exg2C");						// itB cost_xchg
			writer.Write(entity.jewel_exchange_cat2C);
			
			writer.WritePropertyName("jw_exg2F");						// itB cost_xchg_f
			writer.Write(entity.jewel_exchange_cat2F);
			
			writer.WritePropertyName("jw_exg3C");						// itB cost_xchg
			writer.Write(entity.jewel_exchange_cat3C);
			
			writer.WritePropertyName("jw_exg3F");						// itB cost_xchg_f
			writer.Write(entity.jewel_exchange_cat3F);
			
			writer.WritePropertyName("jw_rdC");							// itB cost_random_t
			writer.Write(entity.jewel_random_tenantC);
			
			writer.WritePropertyName("jw_rdF");							// itB cost_random_t_f
			writer.Write(entity.jewel_random_tenantF);
		
			writer.WritePropertyName("jw_twC");							// itB cost_twitter_t
			writer.Write(entity.jewel_twitter_tenantC);				
		
			writer.WritePropertyName("jw_twF");							// itB cost_twitter_t_f
			writer.Write(entity.jewel_twitter_tenantF);
		
			writer.WritePropertyName("jw_fbC");							// itB cost_facebook_t
			writer.Write(entity.jewel_facebook_tenantC);
		
			writer.WritePropertyName("jw_fbF");							// itB cost_facebook_t_f
			writer.Write(entity.jewel_facebook_tenantF);
		
			writer.WritePropertyName("jw_cnstC");						// itB cost_consru
			writer.Write(entity.jewel_constructionC);
			
			writer.WritePropertyName("jw_cnstF");						// itB cost_consru_f
			writer.Write(entity.jewel_constructionF);
		
			writer.WritePropertyName("jw_inst_stC");					// itB cost_inst_stock
			writer.Write(entity.jewel_instant_stockC);
		
			writer.WritePropertyName("jw_inst_stF");					// itB cost_inst_stock_f
			writer.Write(entity.jewel_instant_stockF);
		
			writer.WritePropertyName("jw_s_outC");						// itB cost_sell_out
			writer.Write(entity.jewel_sell_outC);
			
			writer.WritePropertyName("jw_s_outF");						// itB cost_sell_out_f
			writer.Write(entity.jewel_sell_outF);
			
			// A flat array of strings built from up to five comma-separated fields. For example,
			// outfit_ids0 "3,7" and outfit_ids1 "9" give ["3","7","9"]. The ids are written as
			// strings, not numbers.
			writer.WritePropertyName("outfit");							// itB outfit (in multichar. 18*50, but writing in mass letter json leaves outfits unChanged )
			writer.WriteArrayStart();
			string[] outfits = {entity.outfit_ids0,entity.outfit_ids1,entity.outfit_ids2,entity.outfit_ids3,entity.outfit_ids4};
	
			for(int i = 0; i < outfits.Length; ++i)
			{
				// The first null or empty field ends the scan, so later fields are not read even
				// if they hold text.
				if(!string.IsNullOrEmpty(outfits[i]))
				{
					// Split keeps empty pieces, so a trailing or doubled comma adds an empty
					// string to the array.
					string[] newOutfitRow = outfits[i].Split(',');
					for(int j = 0; j < newOutfitRow.Length; ++j)
						writer.Write(newOutfitRow[j]);
				}
				else
					break;
			}
		
			writer.WriteArrayEnd();
			
			writer.WritePropertyName("jw_fl_upC"); 						// itB cost_floor_upgrade
			writer.Write(entity.jewel_floor_upgradeC);
		
			writer.WritePropertyName("jw_fl_upF"); 						// itB cost_floor_upgrade_f
			writer.Write(entity.jewel_floor_upgradeF);
		
			
			writer.WritePropertyName("jw_dp_flC");
			writer.Write(entity.doping_floorC);

			writer.WritePropertyName("jw_dp_flF");
			writer.Write(entity.doping_floorF);
		
			writer.WritePropertyName("jw_dp_twC");
			writer.Write(entity.doping_allC);
			
			writer.WritePropertyName("jw_dp_twF");
			writer.Write(entity.doping_allF);
		
			writer.WritePropertyName("jw_cntinC");
			writer.Write(entity.jewel_hunting_continueC);
		
			writer.WritePropertyName("jw_cntinF");
			writer.Write(entity.jewel_hunting_continueF);
			
			writer.WritePropertyName("jw_armC");
			writer.Write(entity.jewel_hunt_item0C);
		
			writer.WritePropertyName("jw_armF");
			writer.Write(entity.jewel_hunt_item0F);
			
			writer.WritePropertyName("jw_bmbC");
			writer.Write(entity.jewel_hunt_item1C);
		
			writer.WritePropertyName("jw_bmbF");
			writer.Write(entity.jewel_hunt_item1F);
			
			writer.WritePropertyName("jw_posC");
			writer.Write(entity.jewel_hunt_item2C);
		
			writer.WritePropertyName("jw_posF");
			writer.Write(entity.jewel_hunt_item2F);
			
			writer.WritePropertyName("jw_netC");
			writer.Write(entity.jewel_hunt_item3C);
		
			writer.WritePropertyName("jw_netF");
			writer.Write(entity.jewel_hunt_item3F);
		
			writer.WritePropertyName("jw_potC");
			writer.Write(entity.jewel_hunt_item4C);
		
			writer.WritePropertyName("jw_potF");
			writer.Write(entity.jewel_hunt_item4F);
			
			writer.WritePropertyName("jw_flmvC");						// itB cost_floor_move
			writer.Write(entity.jewel_floorMoveC);
		
			writer.WritePropertyName("jw_flmvF");						// itB cost_floor_move_f
			writer.Write(entity.jewel_floorMoveF);
		
			writer.WritePropertyName("jw_open_infoC");					// itB cost_open_info
			writer.Write(entity.jewel_open_infoC);
			
			writer.WritePropertyName("jw_open_infoF");					// itB cost_open_info_f
			writer.Write(entity.jewel_open_infoF);
		
			writer.WritePropertyName("jw_graftC");						// itB cost_graft
			writer.Write(entity.jewel_graftC);
		
			writer.WritePropertyName("jw_graftF");						// itB cost_graft_f
			writer.Write(entity.jewel_graftF);
		
			writer.WritePropertyName("jw_degen0C");						// itB cost_degenerate_product
			writer.Write(entity.jewel_degen0C);
		
			writer.WritePropertyName("jw_degen0F");						// itB cost_degenerate_product_f
			writer.Write(entity.jewel_degen0F);
		
			writer.WritePropertyName("jw_degen1C");						// itB cost_degenerate_facility
			writer.Write(entity.jewel_degen1C);
		
			writer.WritePropertyName("jw_degen1F");						// itB cost_degenerate_facility_f
			writer.Write(entity.jewel_degen1F);
		
			writer.WritePropertyName("jw_degen2C");						// itB cost_degenerate_service
			writer.Write(entity.jewel_degen2C);
		
			writer.WritePropertyName("jw_degen2F");						// itB cost_degenerate_service_f
			writer.Write(entity.jewel_degen2F);
		
			writer.WritePropertyName("jw_raidCntnC");					// itB cost_consruj_raid
			writer.Write(entity.jewel_raid_continueC);
		
			writer.WritePropertyName("jw_raidCntnF");					// itB cost_consruj_raid_f
			writer.Write(entity.jewel_raid_continueF);
		
			writer.WritePropertyName("jw_AutoDelivC");					// itB cost_auto_delivery
			writer.Write(entity.jewel_auto_deliveryC);
		
			writer.WritePropertyName("jw_AutoDelivF");					// itB cost_auto_delivery_f
			writer.Write(entity.jewel_auto_deliveryF);
			
			// custom
			writer.WritePropertyName("cnt_fl");							// itB your_floor_count (21 = max entities size)
			// The same total worked out above, floors plus one plus the highest dimension number.
			writer.Write(entityCount);
		 
			writer.WritePropertyName("cnt_re_fl");						// itB floor_res_count
			writer.Write(residentialCount);
		
			writer.WritePropertyName("cnt_cm_fl");						// itB floor_com_count
			// Everything not residential is counted as commercial, including the 1 plus highest
			// dimension added to entityCount. With a total of 15 and 5 residential floors this
			// writes 10.
			writer.Write(entityCount-residentialCount);
			
			writer.WritePropertyName("cnt_totl_t");						// itB your_tenant_count
			writer.Write(avatarCount);
		
			writer.WritePropertyName("cnt_jbls_t");						// itB tenant_jobless_count
			writer.Write(jobless);
		
			writer.WritePropertyName("cnt_fb_f");						// itB fb_friend_count
			writer.Write(facebookFriendCount);
		
			writer.WritePropertyName("cnt_tw_f");						// itB twitter_friend_count
			writer.Write(twitterFriendCount);
 			
			writer.WritePropertyName("cnt_cd_f");						// itB crazytower_friend
			writer.Write(towerFriendCount);
			
			writer.WritePropertyName("cnt_all_f");						// itB all_friend_count
			// Sum of the three friend counts queried above, e.g. 4 + 2 + 6 writes 12.
			writer.Write(facebookFriendCount+twitterFriendCount+towerFriendCount);
			
			writer.WritePropertyName("cnt_lucky_t");					// itB full_lucky_time_duration
			// The cast drops any fractional part of the duration.
			writer.Write((int)miscellEntity.lucky_time_duration);	
			
			writer.WritePropertyName("hunt");
			string[] monswin0 = null;
			
			// Up to five comma-separated id strings. They are scanned in order and the first null
			// or empty one ends the scan, as with outfits.
			string[] monswin = {entity.hunting_id0,entity.hunting_id1,entity.hunting_id2,entity.hunting_id3,entity.hunting_id4};
			// All results sit in this one comma-separated string. A single running index, winner,
			// walks it across every id row, so ids and results are paired strictly by position.
			monswin0 = entity.hunting_wins0.Split(',');
			int winner = 0;
			writer.WriteArrayStart();
			
			// Example: hunting_id0 "5,8", hunting_id1 "2" and wins "1,0,4" produce
			// [{"5":"1"},{"8":"0"},{"2":"4"}]. With wins "1" only the first pair is written.
			for(int i = 0; i < monswin.Length ; ++i)
			{	
				if(!string.IsNullOrEmpty(monswin[i]))
				{
					string[] newMonsRow = monswin[i].Split(',');
					
					for(int j = 0; j < newMonsRow.Length; ++j)
					{
						// When results run out, break leaves only the inner loop. The outer loop
						// carries on, but each later row breaks at once because winner no longer
						// advances.
						if(monswin0.Length>winner)
						{
							writer.WriteObjectStart();
							
							// Each pair becomes its own one-key object, with the id as key and the
							// result as a string value, so repeated ids do not collide.
							writer.WritePropertyName(newMonsRow[j]);
							writer.Write(monswin0[winner]);
							
							writer.WriteObjectEnd();
							++winner;
						}
						else
							break;
					}
				}
				else
					break;
			}
			writer.WriteArrayEnd();
		
			// Written as 0 or 1 in _00 to _99 order, 100 entries in all.
			writer.WritePropertyName("tutorial");
			writer.WriteArrayStart();
		
			// With no tutorial entity the key is still written, holding an empty array rather than
			// 100 zeros.
			if(tutorial != null)
			{
				if(tutorial._00)	writer.Write(1); else writer.Write(0);
				if(tutorial._01)	writer.Write(1); else writer.Write(0);
				if(tutorial._02)	writer.Write(1); else writer.Write(0);
				if(tutorial._03)	writer.Write(1); else writer.Write(0);
				if(tutorial._04)	writer.Write(1); else writer.Write(0);
				if(tutorial._05)	writer.Write(1); else writer.Write(0);
				if(tutorial._06)	writer.Write(1); else writer.Write(0);
				if(tutorial._07)	writer.Write(1); else writer.Write(0);
				if(tutorial._08)	writer.Write(1); else writer.Write(0);
				if(tutorial._09)	writer.Write(1); else writer.Write(0);
				if(tutorial._10)	writer.Write(1); else writer.Write(0);
				if(tutorial._11)	writer.Write(1); else writer.Write(0);
				if(tutorial._12)	writer.Write(1); else writer.Write(0);
				if(tutorial._13)	writer.Write(1); else writer.Write(0);
				if(tutorial._14)	writer.Write(1); else writer.Write(0);
				if(tutorial._15)	writer.Write(1); else writer.Write(0);
				if(tutorial._16)	writer.Write(1); else writer.Write(0);
				if(tutorial._17)	writer.Write(1); else writer.Write(0);
				if(tutorial._18)	writer.Write(1); else writer.Write(0);
				if(tutorial._19)	writer.Write(1); else writer.Write(0);
				if(tutorial._20)	writer.Write(1); else writer.Write(0);
				if(tutorial._21)	writer.Write(1); else writer.Write(0);
				if(tutorial._22)	writer.Write(1); else writer.Write(0);
				if(tutorial._23)	writer.Write(1); else writer.Write(0);
				if(tutorial._24)	writer.Write(1); else writer.Write(0);
				if(tutorial._25)	writer.Write(1); else writer.Write(0);
				if(tutorial._26)	writer.Write(1); else writer.Write(0);
				if(tutorial._27)	writer.Write(1); else writer.Write(0);
				if(tutorial._28)	writer.Write(1); else writer.Write(0);
				if(tutorial._29)	writer.Write(1); else writer.Write(0);
				if(tutorial._30)	writer.Write(1); else writer.Write(0);
				if(tutorial._31)	writer.Write(1); else writer.Write(0);
				if(tutorial._32)	writer.Write(1); else writer.Write(0);
				if(tutorial._33)	writer.Write(1); else writer.Write(0);
				if(tutorial._34)	writer.Write(1); else writer.Write(0);
				if(tutorial._35)	writer.Write(1); else writer.Write(0);
				if(tutorial._36)	writer.Write(1); else writer.Write(0);
				if(tutorial._37)	writer.Write(1); else writer.Write(0);
				if(tutorial._38)	writer.Write(1); else writer.Write(0);
				if(tutorial._39)	writer.Write(1); else writer.Write(0);
				if(tutorial._40)	writer.Write(1); else writer.Write(0);
				if(tutorial._41)	writer.Write(1); else writer.Write(0);
				if(tutorial._42)	writer.Write(1); else writer.Write(0);
				if(tutorial._43)	writer.Write(1); else writer.Write(0);
				if(tutorial._44)	writer.Write(1); else writer.Write(0);
				if(tutorial._45)	writer.Write(1); else writer.Write(0);
				if(tutorial._46)	writer.Write(1); else writer.Write(0);
				if(tutorial._47)	writer.Write(1); else writer.Write(0);
				if(tutorial._48)	writer.Write(1); else writer.Write(0);
				if(tutorial._49)	writer.Write(1); else writer.Write(0);
				if(tutorial._50)	writer.Write(1); else writer.Write(0);
				if(tutorial._51)	writer.Write(1); else writer.Write(0);
				if(tutorial._52)	writer.Write(1); else writer.Write(0);
				if(tutorial._53)	writer.Write(1); else writer.Write(0);
				if(tutorial._54)	writer.Write(1); else writer.Write(0);
				if(tutorial._55)	writer.Write(1); else writer.Write(0);
				if(tutorial._56)	writer.Write(1); else writer.Write(0);
				if(tutorial._57)	writer.Write(1); else writer.Write(0);
				if(tutorial._58)	writer.Write(1); else writer.Write(0);
				if(tutorial._59)	writer.Write(1); else writer.Write(0);
				if(tutorial._60)	writer.Write(1); else writer.Write(0);
				if(tutorial._61)	writer.Write(1); else writer.Write(0);
				if(tutorial._62)	writer.Write(1); else writer.Write(0);
				if(tutorial._63)	writer.Write(1); else writer.Write(0);
				if(tutorial._64)	writer.Write(1); else writer.Write(0);
				if(tutorial._65)	writer.Write(1); else writer.Write(0);
				if(tutorial._66)	writer.Write(1); else writer.Write(0);
				if(tutorial._67)	writer.Write(1); else writer.Write(0);
				if(tutorial._68)	writer.Write(1); else writer.Write(0);
				if(tutorial._69)	writer.Write(1); else writer.Write(0);
				if(tutorial._70)	writer.Write(1); else writer.Write(0);
				if(tutorial._71)	writer.Write(1); else writer.Write(0);
				if(tutorial._72)	writer.Write(1); else writer.Write(0);
				if(tutorial._73)	writer.Write(1); else writer.Write(0);
				if(tutorial._74)	writer.Write(1); else writer.Write(0);
				if(tutorial._75)	writer.Write(1); else writer.Write(0);
				if(tutorial._76)	writer.Write(1); else writer.Write(0);
				if(tutorial._77)	writer.Write(1); else writer.Write(0);
				if(tutorial._78)	writer.Write(1); else writer.Write(0);
				if(tutorial._79)	writer.Write(1); else writer.Write(0);
				if(tutorial._80)	writer.Write(1); else writer.Write(0);
				if(tutorial._81)	writer.Write(1); else writer.Write(0);
				if(tutorial._82)	writer.Write(1); else writer.Write(0);
				if(tutorial._83)	writer.Write(1); else writer.Write(0);
				if(tutorial._84)	writer.Write(1); else writer.Write(0);
				if(tutorial._85)	writer.Write(1); else writer.Write(0);
				if(tutorial._86)	writer.Write(1); else writer.Write(0);
				if(tutorial._87)	writer.Write(1); else writer.Write(0);
				if(tutorial._88)	writer.Write(1); else writer.Write(0);
				if(tutorial._89)	writer.Write(1); else writer.Write(0);
				if(tutorial._90)	writer.Write(1); else writer.Write(0);
				if(tutorial._91)	writer.Write(1); else writer.Write(0);
				if(tutorial._92)	writer.Write(1); else writer.Write(0);
				if(tutorial._93)	writer.Write(1); else writer.Write(0);
				if(tutorial._94)	writer.Write(1); else writer.Write(0);
				if(tutorial._95)	writer.Write(1); else writer.Write(0);
				if(tutorial._96)	writer.Write(1); else writer.Write(0);
				if(tutorial._97)	writer.Write(1); else writer.Write(0);
				if(tutorial._98)	writer.Write(1); else writer.Write(0);
				if(tutorial._99)	writer.Write(1); else writer.Write(0);
			}
			writer.WriteArrayEnd();
			
			writer.WritePropertyName("slt_ply");						// itB slot_played
			writer.Write(entity.slot_played);
		
			// These counters are filled by StoreVIPType, which maps vipType 6, 4, 7, 2, 1, 5, 3
			// onto vip0 to vip6 in that order.
			writer.WritePropertyName("vip0");							// itB vip_0_count (brick - my user contract)
			writer.Write(entity.visited_vip_num0);
		
			writer.WritePropertyName("vip1");							// itB vip_1_count (jewelry)
			writer.Write(entity.visited_vip_num1);
		
			writer.WritePropertyName("vip2");							// itB vip_2_count (cafe)
			writer.Write(entity.visited_vip_num2);
			
			writer.WritePropertyName("vip3");							// itB vip_3_count (root smart - asterisk)
			writer.Write(entity.visited_vip_num3);
			
			writer.WritePropertyName("vip4");							// itB vip_4_count (root easy - corrugatedCardboardBox)
			writer.Write(entity.visited_vip_num4);
		
			writer.WritePropertyName("vip5");							// itB vip_5_count (root small - santaBoots)
			writer.Write(entity.visited_vip_num5);
		
			writer.WritePropertyName("vip6");							// itB vip_6_count (root free - weddingCake)
			writer.Write(entity.visited_vip_num6);
		
		
			// Both counters come straight from the record. Of the two, SaveAnalyticEntity raises
			// only accident_resolved, for id -10.
			writer.WritePropertyName("cnt_fl_del");						// itB floor_delete_count
			writer.Write(entity.floor_deleted);
		
			writer.WritePropertyName("cnt_acci");						// itB floor_accident_repair_count
			writer.Write(entity.accident_resolved);
		
		
			writer.WritePropertyName("jw_usv_petC");						// itB cost_floor_rent_from_pet_f
			writer.Write(entity.jewel_cowork_floorC);
		
			writer.WritePropertyName("jw_usv_petF");						// itB cost_floor_rent_from_pet
			writer.Write(entity.jewel_cowork_floorF);
			
			writer.WritePropertyName("jw_usv_avtC");						// itB cost_avatar_rent_from_pet_f
			writer.Write(entity.jewel_cowork_avatarC);
			
			writer.WritePropertyName("jw_usv_avtF");						// itB cost_avatar_rent_from_pet
			writer.Write(entity.jewel_cowork_avatarF);
			
			writer.WritePropertyName("jw_usv_hntC");						// itB cost_monster_rent_from_pet_f
			writer.Write(entity.jewel_cowork_huntingC);
			
			writer.WritePropertyName("jw_usv_hntF");						// itB cost_monster_rent_from_pet
			writer.Write(entity.jewel_cowork_huntingF);
			
			writer.WritePropertyName("jw_usv_itmC");						// itB cost_item_rent_from_pet_f
			writer.Write(entity.jewel_cowork_itemC);
			
			writer.WritePropertyName("jw_usv_itmF");						// itB cost_item_rent_from_pet
			writer.Write(entity.jewel_cowork_itemF);
			
			writer.WritePropertyName("jw_pet_roomC");						// itB cost_open_this_room
			writer.Write(entity.jewel_open_petroomC);
		
			writer.WritePropertyName("jw_pet_roomF");						// itB cost_open_this_room_f
			writer.Write(entity.jewel_open_petroomF);
		
			writer.WritePropertyName("jw_pet_exerC");						// itB cost_exercise
			writer.Write(entity.jewel_pet_exerciseC);
			
			writer.WritePropertyName("jw_pet_exerF");						// itB cost_exercise_f
			writer.Write(entity.jewel_pet_exerciseF);
		
			writer.WritePropertyName("jw_unbaC");							// itB cost_pie_to_ent
			writer.Write(entity.jewel_unbaC);
		
			writer.WritePropertyName("jw_unbaF");							// itB cost_pie_to_ent_f
			writer.Write(entity.jewel_unbaF);
		
			writer.WritePropertyName("jw_pet_dopingC");						// itB cost_doping
			writer.Write(entity.jewel_pet_dopingC);
		
			writer.WritePropertyName("jw_pet_dopingF");						// itB cost_doping_f
			writer.Write(entity.jewel_pet_dopingF);
		
			// Counters stored in the record and written as they stand. SaveAnalyticEntity does not
			// change them.
			writer.WritePropertyName("cnt_free_pet");						// itB pet_recall_count
			writer.Write(entity.free_pet_count);
		
			writer.WritePropertyName("cnt_pet0_evol");						// itB pet_purify_count_level_1
			writer.Write(entity.pet_evol_count0);
		
			writer.WritePropertyName("cnt_pet1_evol");						// itB pet_purify_count_level_2
			writer.Write(entity.pet_evol_count1);
			
			writer.WritePropertyName("cnt_pet2_evol");						// itB pet_purify_count_level_3
			writer.Write(entity.pet_evol_count2);
			
			
			writer.WritePropertyName("pet0_help0");							// itB rookie_pet_help_count_0
			writer.Write(entity.pet0_help0);
			writer.WritePropertyName("pet0_help1");							// itB rookie_pet_help_count_1
			writer.Write(entity.pet0_help1);
			writer.WritePropertyName("pet0_help2");							// itB rookie_pet_help_count_2
			writer.Write(entity.pet0_help2);
			writer.WritePropertyName("pet0_help3");							// itB rookie_pet_help_count_3
			writer.Write(entity.pet0_help3);
			
			writer.WritePropertyName("pet1_help0");							// itB fighter_pet_help_count_0
			writer.Write(entity.pet1_help0);
			writer.WritePropertyName("pet1_help1");							// itB fighter_pet_help_count_1
			writer.Write(entity.pet1_help1);
			writer.WritePropertyName("pet1_help2");							// itB fighter_pet_help_count_2
			writer.Write(entity.pet1_help2);
			writer.WritePropertyName("pet1_help3");							// itB fighter_pet_help_count_3
			writer.Write(entity.pet1_help3);
		
			writer.WritePropertyName("pet2_help0");							// itB strongFighter_pet_help_count_0
			writer.Write(entity.pet2_help0);
			writer.WritePropertyName("pet2_help1");							// itB strongFighter_pet_help_count_1
			writer.Write(entity.pet2_help1);
			writer.WritePropertyName("pet2_help2");							// itB strongFighter_pet_help_count_2
			writer.Write(entity.pet2_help2);
			writer.WritePropertyName("pet2_help3");							// itB strongFighter_pet_help_count_3
			writer.Write(entity.pet2_help3);
		
			writer.WritePropertyName("pet0_clean");						// itB rookie_pet_clean_count
			writer.Write(entity.pet_clean0);	
		
			writer.WritePropertyName("pet1_clean");						// itB fighter_pet_clean_count
			writer.Write(entity.pet_clean1);
		
			writer.WritePropertyName("pet2_clean");						// itB strongFighter_pet_clean_count
			writer.Write(entity.pet_clean2);
		
		
			writer.WritePropertyName("unpi2Coin");						// itB pie_to_coin_count
			writer.Write(entity.unpieTocoin);
		
			// One query feeds both arrays, so position i in have_sweets and position i in
			// used_sweets refer to the same stone entry.
			List<StoneInventoryEntity> HaveStoneItems = CrazyTowerDatabaseHelper.Instance.SelectEvolutionStoneEntity();
		
			writer.WritePropertyName("have_sweets");						// itB HaveStoke[0;1;2]
			writer.WriteArrayStart();
			// The array length follows the number of stone entries returned, with no fixed size.
			for(int i=0;i<HaveStoneItems.Count;i++)
				writer.Write(HaveStoneItems[i].count);
			writer.WriteArrayEnd();
		
			writer.WritePropertyName("used_sweets");						// itB UsedStoke[0;1;2]
			writer.WriteArrayStart();
			for(int i=0;i<HaveStoneItems.Count;i++)
				writer.Write(HaveStoneItems[i].used_count);
			writer.WriteArrayEnd();
			
			writer.WritePropertyName("mshrm_food");						// itB mushroom0_taken
			writer.Write(entity.mushroom0_taken);
		
			writer.WritePropertyName("mshrm_ent");						// itB mushroom1_taken
			writer.Write(entity.mushroom1_taken);
		
			writer.WritePropertyName("mshrm_serv");						// itB mushroom2_taken
			writer.Write(entity.mushroom2_taken);
		
			writer.WritePropertyName("mshrm_retail");					// itB mushroom3_taken
			writer.Write(entity.mushroom3_taken);
		
		
			// Only written when the manager returns a list.
			List<OpenMonsterEntity> openMons = CrazyTowerDatabase.OpenMonsterEntityManager.GetOpenEntities();
			// When the query returns null, the open_pet key is left out entirely rather than
			// written as an empty array.
			if(openMons != null)
			{
				writer.WritePropertyName("open_pet");						// itB MonsterRecordEntity
				writer.WriteArrayStart();
				for(int i=0;i<openMons.Count;++i){
					writer.Write(openMons[i].monster_id);
				}
				writer.WriteArrayEnd();
			}
		
			List<MonsterEntity> myMons = CrazyTowerDatabase.MonsterEntityManager.GetEntities();
			
			// Keys are numbered from 0 in list order. For example, the third monster gives
			// pet2_skill holding its three skill ids.
			for(int i=0 ;i<myMons.Count;++i)
			{
				writer.WritePropertyName("pet"+i+"_skill");			// itB pet0_skill (first tower pet name is visible from iTB)
				writer.WriteArrayStart();
				writer.Write(myMons[i].skill_id0);
				writer.Write(myMons[i].skill_id1);
				writer.Write(myMons[i].skill_id2);
				writer.WriteArrayEnd();			
			}
		
			writer.WritePropertyName("enDefCnt");							// itB Floor_destroyed
			writer.WriteArrayStart();
			// Writes exactly 13 values, count0 to count12 in order. The switch picks the field for
			// each index.
			for(int i=0;i<13;++i)
			{
				switch (i){
				case 0:
					writer.Write(entity.floor_destroyed_count0);
					break;
				case 1:
					writer.Write(entity.floor_destroyed_count1);
					break;
				case 2:
					writer.Write(entity.floor_destroyed_count2);
					break;
				case 3:
					writer.Write(entity.floor_destroyed_count3);
					break;
				case 4:
					writer.Write(entity.floor_destroyed_count4);
					break;
				case 5:
					writer.Write(entity.floor_destroyed_count5);
					break;
				case 6:
					writer.Write(entity.floor_destroyed_count6);
					break;
				case 7:
					writer.Write(entity.floor_destroyed_count7);
					break;
				case 8:
					writer.Write(entity.floor_destroyed_count8);
					break;
				case 9:
					writer.Write(entity.floor_destroyed_count9);
					break;
				case 10:
					writer.Write(entity.floor_destroyed_count10);
					break;
				case 11:
					writer.Write(entity.floor_destroyed_count11);
					break;
				case 12:
					writer.Write(entity.floor_destroyed_count12);
					break;
				}
			}
			writer.WriteArrayEnd(); 
			
			// The same monster list is fetched again. Keys are built from the index: index 1 gives
			// pet1id, pet1lv and pet1parm0 to pet1parm3. Reordering the list shifts which monster
			// each key describes.
			List<MonsterEntity> MyMonsList = CrazyTowerDatabase.MonsterEntityManager.GetEntities();
			if(MyMonsList != null)
			{
				for(int i = 0; i< MyMonsList.Count;++i)
				{
					writer.WritePropertyName("pet"+i+"id");					// itB "pet1id" 
					writer.Write(MyMonsList[i].monster_id);	
					
					writer.WritePropertyName("pet"+i+"lv");					// itB "pet1lv" 
					writer.Write(MyMonsList[i].level);			
					
					writer.WritePropertyName("pet"+i+"parm0");				// itB "pet1parm0" 
					writer.Write(MyMonsList[i].param_0);		
				
					writer.WritePropertyName("pet"+i+"parm1");				// itB "pet1parm1" 
					writer.Write(MyMonsList[i].param_1);		
					
					writer.WritePropertyName("pet"+i+"parm2");				// itB "pet1parm2" 
					writer.Write(MyMonsList[i].param_2);		
			
					writer.WritePropertyName("pet"+i+"parm3");				// itB "pet1parm3" 
					writer.Write(MyMonsList[i].param_3);		
				}
			}
		
			// One tier_elvN and tier_slotN pair per dimension entry, with N counted from 0 in list
			// order. Nothing is written when the list is null.
			List<MultipleDimEntity> multiDim = CrazyTowerDatabase.MultipleDimEntityManager.GetEntities();
			if(multiDim != null)
			{
				for(int i = 0; i< multiDim.Count;++i)
				{
					writer.WritePropertyName("tier_elv"+(i));					// itB tier_elv1 (how many upgrades the elevator got - from 0)
					writer.Write(multiDim[i].elv_level);	
				
					writer.WritePropertyName("tier_slot"+(i));					// itB tier_elv1 (how many upgrades the dimension got - from 0)
					writer.Write(multiDim[i].slot_level);			
				}
			}
			
			// end json
		writer.WriteObjectEnd();

		// The whole JSON text travels as the single form field history. The coroutine posts this
		// form as it is.
		WWWForm postValues = new WWWForm();
		postValues.AddField("history",sb.ToString());
		
		return postValues;
	}
	
	/// <summary>
	/// Takes a spend out of the pools, from jewelsC first and then any remainder from jewelsF. With
	/// jewelsC 30, jewelsF 90 and a spend of 50, rest is 20, jewelsC becomes 0 and jewelsF 70. A
	/// spend of 10 leaves jewelsC at 20 and jewelsF unchanged.
	/// </summary>
	private void UpdateJewelPool(ref int jewelsC, ref int jewelsF, int jwValue)
	{
		// The sign is dropped, so a negative value still reduces the pools by its size.
		jwValue = Mathf.Abs(jwValue);
		// An equal spend takes this branch with rest 0, leaving jewelsC at exactly zero and
		// jewelsF unchanged.
		if(jewelsC <= jwValue)
		{
			int rest = jwValue - jewelsC;
			jewelsC = 0;
			jewelsF = jewelsF - rest;
		}
		else
		{
			jewelsC = jewelsC - jwValue;
		}
	}
	
	/// <summary>
	/// Splits a spend between a feature's two totals, using the jewelsC balance passed by value.
	/// With balance 30 and spend 50, chargeVal grows by 30 and freeVal by 20. With spend 10, only
	/// chargeVal grows, by 10. Callers run this before UpdateJewelPool. The other way round, the
	/// balance would already be reduced and more of the spend would land in freeVal.
	/// </summary>
	private void AdjustJewelValues(ref int chargeVal, ref int freeVal, int jewelCBalance, int jewelValue)
	{
		// An equal spend takes this branch and adds 0 to freeVal.
		if(jewelValue >= jewelCBalance)
		{
			chargeVal += jewelCBalance;
			freeVal = freeVal + (jewelValue - jewelCBalance);
		}
		else
		{
			chargeVal = chargeVal + jewelValue;
		}
	}

	/// <summary>
	/// Records one jewel event in the stored record and writes it back. Ids -1 to -6 and -100 to
	/// -107 are purchases: they raise a jw_by counter, add a fixed jewel count to jewelsC and start
	/// a save file upload. Positive ids are spends, split into a feature's C and F totals and drawn
	/// from the pools. Id 0 returns early. Every other id, matched or not, still commits the
	/// record.
	/// </summary>
	public void SaveAnalyticEntity(int jewelId, int jewelValue)
	{		
		// Zero is the one id that skips the database entirely.
		if(jewelId == 0)
			return;
		
		// The record comes from the database helper here, while CollectAnalyticData reads it
		// through the entity manager.
		AnalyticEntity entity = CrazyTowerDatabaseHelper.Instance.GetAnalyticEntity();
		MiscellEntity miscellEntity = CrazyTowerDatabase.MiscellEntityManager.GetEntity();
		
		if(entity == null)
		{
			// With no stored record, a new one starts from default field values and is saved by
			// CommitAnalyticData at the end.
			entity = new AnalyticEntity();
		}
		// jewelsF is rebuilt from the miscellaneous total on every call, before the switch,
		// replacing whatever it held. For example, 120 in total with 30 in jewelsC gives 90.
		entity.jewelsF = miscellEntity.jewel-entity.jewelsC;
		// With the sign dropped here, both helpers receive the same non-negative amount.
		jewelValue = Mathf.Abs(jewelValue);
        switch(jewelId)
		{		
			// Counts one resolved accident. jewelValue plays no part for this id.
			case -10: // wordomat
				entity.accident_resolved++;
			break;
		case -1:
			{
				// First item cost 1200. 10 Gold 120.000G. 120.000G/1200C=100G/C		
				// Interpretation: 1 Jewel cost 100 Gold.
				entity.jewel_buy_cat0++;	// _
				// Purchase cases add a fixed jewel count to jewelsC regardless of jewelValue, then
				// start the save file upload on this component.
				entity.jewelsC += 10;
                StartCoroutine(SaveFileManager.Instance.UploadSaveFile(true));
				break;
			}
		case -2:
			{
				// Second item cost: 2800. 25 Gold 250.000G. 250.000G/2800C=90G/C
				// Interpretation: 1 Jewel cost 90 Gold.	
				entity.jewel_buy_cat1++;	// _
				entity.jewelsC = entity.jewelsC + 25;
                StartCoroutine(SaveFileManager.Instance.UploadSaveFile(true));
				break;	
			}
		case -3:
			{
				// Third item cost: 10.000. 100 Gold & Holy Key 1= 1.150.000G. 1.150.000G/10.000C=115G/C
				// Interpretation: 1 Jewel cost 115 Gold.	
				entity.jewel_buy_cat2++;// _
				entity.jewelsC = entity.jewelsC + 100;
                StartCoroutine(SaveFileManager.Instance.UploadSaveFile(true));
				break;	
			}
		case -4:
			{
				// Fourth item cost: 25.000. 250 Gold & Holy Key 5 = 2.875.000G. 2.875.000G/25.000C=115G/C
				// Interpretation: 1 Jewel cost 115 Gold.
				entity.jewel_buy_cat3++;	// _
				entity.jewelsC = entity.jewelsC + 250;
                StartCoroutine(SaveFileManager.Instance.UploadSaveFile(true));
				break;	
			}
		case -5:
			{
				// Fifth item cost: 100.000. 1000 Gold & Holy Key 13 = 11.499.000G. 11.499.000G/100.000C=114.99G/C
				// Interpretation: 1 Jewel cost 114.99 Gold.
				entity.jewel_buy_cat4++;	// _
				entity.jewelsC = entity.jewelsC + 1000;
                StartCoroutine(SaveFileManager.Instance.UploadSaveFile(true));
				break;	
			}
		case -6:
			{
				// Sixth item cost: Special Offer dynamically loaded.
				// Interpretation: 1 Jewel cost used_coins/bought_jewels.
				entity.jewel_buy_cat5++;	// _
				// The counter is raised even when the dynamic offer has no positive jewel value.
				// In that case no jewels are added and no upload starts.
				if(Notice.dynamicItem.JewelValue > 0)
				{
					entity.jewelsC = entity.jewelsC + Notice.dynamicItem.JewelValue;
	                StartCoroutine(SaveFileManager.Instance.UploadSaveFile(true));
				}
				break;	
			}
		
		case -100:
			{
				// Seventh item cost: 1280 for 13 Jewels == 98.46
				// Interpretation: 1 Jewel costs 98.46 Yen, means us 1 Dollar
				entity.jewel_buy_cat6++;
				entity.jewelsC = entity.jewelsC + 13;
                StartCoroutine(SaveFileManager.Instance.UploadSaveFile(true));
				break;	
			}
			
		case -101:
			{
				// Eighth item cost: 2900 for 33 Jewels == 87.88
				entity.jewel_buy_cat7++;
				entity.jewelsC = entity.jewelsC + 33;
                StartCoroutine(SaveFileManager.Instance.UploadSaveFile(true));
				break;	
			}
		case -102:
			{
				// Ninth item cost: 9800 for 130 Jewels == 75.38
				entity.jewel_buy_cat8++;
				entity.jewelsC = entity.jewelsC + 130;
                StartCoroutine(SaveFileManager.Instance.UploadSaveFile(true));
				break;	
			}
			
		case -103:
			{
				// Tenth item cost: 23800 for 325 Jewels == 73.23
				entity.jewel_buy_cat9++;
				entity.jewelsC = entity.jewelsC + 325;
                StartCoroutine(SaveFileManager.Instance.UploadSaveFile(true));
				break;	
			}
			
		case -104:
			{
				// Eleventh item cost: 95.800 for 1.300 Jewels == 73.69
				entity.jewel_buy_cat10++;
				entity.jewelsC = entity.jewelsC + 1300;
                StartCoroutine(SaveFileManager.Instance.UploadSaveFile(true));
				break;	
			}
			
		case -105:
			{
				// Twelth item cost: 28.800 for 550 Jewels == 52.36
				entity.jewel_buy_cat11++;
				entity.jewelsC = entity.jewelsC + 500;
                StartCoroutine(SaveFileManager.Instance.UploadSaveFile(true));
				break;	
			}
			
		case -106:
			{
				// BIG item cost: 38.300 for 650 Jewels == 58.92
				entity.jewel_buy_cat12++;
				entity.jewelsC = entity.jewelsC + 650;
                StartCoroutine(SaveFileManager.Instance.UploadSaveFile(true));
				break;	
			}
		case -107:
			{
				// Special item cost: 730 for 100 Jewels == 7.3
				entity.jewel_buy_cat13++;
				entity.jewelsC = entity.jewelsC + 100;
                StartCoroutine(SaveFileManager.Instance.UploadSaveFile(true));
				break;	
			}
			
		// These ids change nothing in the switch. The record is still committed afterwards with
		// its recomputed jewelsF.
		case -40: // drana doping iTB cost_drana_dopping
			break;
		case -20: // hunting drop iTB cost_hunting_drop
			break; 
		// The spend pattern used by every positive id: AdjustJewelValues reads jewelsC before
		// UpdateJewelPool changes it. Some ids also raise a count or copy a level.
		case 52: // construction iTB cost_construction (new floor by busy avatar)
			
			// count of new floors by jewels
			entity.count_construction ++;
	 
			// jewels to iTB given from your pool (let also us know how many of them were )
			AdjustJewelValues(ref entity.jewel_constructionC, ref entity.jewel_constructionF, entity.jewelsC, jewelValue);
			
			// update jewel pool
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			
			break;
			
		case 40: // tower dopping iTB cost_doping_manı_f
			AdjustJewelValues(ref entity.doping_floorC, ref entity.doping_floorF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		case 41: // tower dopping iTB cost_doping_all_f
			AdjustJewelValues(ref entity.doping_allC, ref entity.doping_allF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;

		case 10: // elevator iTB cost_elevator_f
			// Stores the current elevator level in the record before the spend is split.
			entity.level_elv = miscellEntity.elv_level;	
			AdjustJewelValues(ref entity.jewel_elvC, ref entity.jewel_elvF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		
		case 30: // exchange (from menu not from crane) iTB cost_xchg_f
			entity.jewel_exchange_cat0_count++;
			AdjustJewelValues(ref entity.jewel_exchange_cat0C, ref entity.jewel_exchange_cat0F, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		
		case 31: // exchange (from menu not from crane) iTB cost_xchg_f
			entity.jewel_exchange_cat1_count++;
			AdjustJewelValues(ref entity.jewel_exchange_cat1C, ref entity.jewel_exchange_cat1F, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		
		case 32: // exchange (from menu not from crane) iTB cost_xchg_f
			entity.jewel_exchange_cat2_count++;
			AdjustJewelValues(ref entity.jewel_exchange_cat2C, ref entity.jewel_exchange_cat2F, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		
		case 33: // exchange (from menu not from crane) iTB cost_xchg_f
			entity.jewel_exchange_cat3_count++;
			AdjustJewelValues(ref entity.jewel_exchange_cat3C, ref entity.jewel_exchange_cat3F, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		
		case 80: // floor upgrade iTB cost_floor_upgrade_f
			
			// count of floor upgrades by jewel
			entity.count_floor_upgrade++;
			 
			// jewels to iTB given from your pool (let also us know how many of them were )
			AdjustJewelValues(ref entity.jewel_floor_upgradeC, ref entity.jewel_floor_upgradeF, entity.jewelsC, jewelValue);
			
			// update jewel pool
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			
			break;
		// Ids 1, 5, 2, 3 and 4 feed jewel_hunt_item0 to jewel_hunt_item4, which
		// CollectAnalyticData writes as jw_arm, jw_bmb, jw_pos, jw_net and jw_pot.
		case 1:// drana hunting iTB cost_hunting_skip
			AdjustJewelValues(ref entity.jewel_hunt_item0C, ref entity.jewel_hunt_item0F, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
			
		case 5:// drana hunting iTB cost_hunting_skip
			AdjustJewelValues(ref entity.jewel_hunt_item1C, ref entity.jewel_hunt_item1F, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		case 2:// drana hunting iTB cost_hunting_skip
			AdjustJewelValues(ref entity.jewel_hunt_item2C, ref entity.jewel_hunt_item2F, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		
		case 3:// drana hunting iTB cost_hunting_skip
			AdjustJewelValues(ref entity.jewel_hunt_item3C, ref entity.jewel_hunt_item3F, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		
		case 4:// drana hunting iTB cost_hunting_skip
			AdjustJewelValues(ref entity.jewel_hunt_item4C, ref entity.jewel_hunt_item4F, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break; 
		
		// Same split and pool update, recorded under jewel_hunting_continue, which goes out as
		// jw_cntinC and jw_cntinF.
		case 6: 
			AdjustJewelValues(ref entity.jewel_hunting_continueC, ref entity.jewel_hunting_continueF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break; 
		
		case 50: // stock instant load (by avatar) iTB cost_inst_stock_f
			// count of instant stock loads
			entity.count_instant_stock++;
			
			// count of jewels used
			AdjustJewelValues(ref entity.jewel_instant_stockC, ref entity.jewel_instant_stockF, entity.jewelsC, jewelValue);
			
			// update jewel pool
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			
			break;
			
		case 51: // selling out a floor iTB cost_sell_out_f
							
			// count of floor selling out by jewel
			entity.count_sell_out++;
			 
			// jewels to iTB given from your pool
			AdjustJewelValues(ref entity.jewel_sell_outC, ref entity.jewel_sell_outF, entity.jewelsC, jewelValue);
			
			// update jewel pool
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			
			break;
			
		case 20: // tower slot iTB cost_slot_f
			AdjustJewelValues(ref entity.jewel_slotC, ref entity.jewel_slotF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			
			// Copies the current slot level after the spend has been recorded.
			entity.level_slot = miscellEntity.slot_level;
			break;
			
		case 61: // facebook friend iTB cost_facebook_t_f
			AdjustJewelValues(ref entity.jewel_facebook_tenantC, ref entity.jewel_facebook_tenantF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
			
		case 60: // ppl reco iTB cost_random_t_f
			AdjustJewelValues(ref entity.jewel_random_tenantC, ref entity.jewel_random_tenantF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
			
		case 62: // twitter friend iTB cost_twitter_t_f
			AdjustJewelValues(ref entity.jewel_twitter_tenantC, ref entity.jewel_twitter_tenantF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
			
		// Feeds jewel_outfitC and jewel_outfitF through the same spend pattern.
		case 70: // drana outfit menu (menus buttons) iTB cost_outfit
			AdjustJewelValues(ref entity.jewel_outfitC, ref entity.jewel_outfitF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
			
		case 81: // floor move iTB cost_floor_move_f
			AdjustJewelValues(ref entity.jewel_floorMoveC, ref entity.jewel_floorMoveF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		
		// Ids 97, 94, 95 and 96 feed the cowork floor, avatar, hunting and item totals, which go
		// out as jw_usv_pet, jw_usv_avt, jw_usv_hnt and jw_usv_itm.
		case 97: // floor move iTB cost_floor_rent_from_pet_f
			AdjustJewelValues(ref entity.jewel_cowork_floorC, ref entity.jewel_cowork_floorF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
			
		case 94:
			AdjustJewelValues(ref entity.jewel_cowork_avatarC, ref entity.jewel_cowork_avatarF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		
		case 95:
			AdjustJewelValues(ref entity.jewel_cowork_huntingC, ref entity.jewel_cowork_huntingF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
			
		case 96:
			AdjustJewelValues(ref entity.jewel_cowork_itemC, ref entity.jewel_cowork_itemF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		
		case -30: // tempo favorite door open
			break;
		

		case 100: // activate automatic pet room with jewels iTB cost_open_this_room_f
			AdjustJewelValues(ref entity.jewel_open_petroomC, ref entity.jewel_open_petroomF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
			
		case 302: // pet exercize
			AdjustJewelValues(ref entity.jewel_pet_exerciseC, ref entity.jewel_pet_exerciseF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
			
		case 303: // reanimate crazyproof or fallen pet
			AdjustJewelValues(ref entity.jewel_unbaC, ref entity.jewel_unbaF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
			
		case 301: // doping iTB cost_doping_f
			AdjustJewelValues(ref entity.jewel_pet_dopingC, ref entity.jewel_pet_dopingF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
			
		case 401: // opening the pet info iTB cost_open_info_f
			
			AdjustJewelValues(ref entity.jewel_open_infoC, ref entity.jewel_open_infoF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		
		case 110: // graft iTB cost_graft_f
			AdjustJewelValues(ref entity.jewel_graftC, ref entity.jewel_graftF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		
		case 120: // unpie iTB cost_degenerate_product_f
			AdjustJewelValues(ref entity.jewel_degen0C, ref entity.jewel_degen0F, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		
		case 121: // remove floor iTB cost_degenerate_facility_f
			AdjustJewelValues(ref entity.jewel_degen1C, ref entity.jewel_degen1F, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		
		case 122: // champion damage iTB cost_degenerate_service_f
			AdjustJewelValues(ref entity.jewel_degen2C, ref entity.jewel_degen2F, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		
		case 130: // closing hunt raid iTB cost_consruj_raid_f
			AdjustJewelValues(ref entity.jewel_raid_continueC, ref entity.jewel_raid_continueF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		
		case 140: // auto delivery floor change iTB cost_auto_delivery_f
			AdjustJewelValues(ref entity.jewel_auto_deliveryC, ref entity.jewel_auto_deliveryF, entity.jewelsC, jewelValue);
			UpdateJewelPool(ref entity.jewelsC, ref entity.jewelsF, jewelValue);
			break;
		}
		
		// Every path except id 0 ends here, so the record is saved even when the id matched no
		// case.
		CommitAnalyticData(entity);
	}
	
	/// <summary>
	/// Resets local data after a successful upload. Every stored AnalyticEntity is dropped and
	/// replaced with a fresh one that keeps only jewelsC. Stone used counts are reset, and the time
	/// is saved in PlayerPrefs.
	/// </summary>
	private void CleanAnalyticData()
	{
		Siaqodb _Siaqodb = CrazyTowerDatabase.DatabaseFactory.GetInstance();
		Transaction t = _Siaqodb.BeginTransaction();
		
		// First store jewels count as it has to be carried over to next 24 hours
		AnalyticEntity entity = CrazyTowerDatabaseHelper.Instance.GetAnalyticEntity();
		// jewelsC has to be read before DropType removes the record. Every other field, jewelsF
		// included, starts from its default in the new record.
		int jewelCPool = entity.jewelsC;
		
		// Removes all stored AnalyticEntity objects, not just the one read above.
		_Siaqodb.DropType<AnalyticEntity>();
		AnalyticEntity resetEntity = new AnalyticEntity();	
		resetEntity.jewelsC = jewelCPool;
		t = _Siaqodb.BeginTransaction();
		// The fresh record is stored and committed in its own transaction, so later calls find
		// exactly one record with the carried-over pool.
		_Siaqodb.StoreObject(resetEntity,t);
		t.Commit();
		
		// Keeps used_sweets in step with the reset record, so the next upload reports only use
		// since this point.
		CrazyTowerDatabaseHelper.Instance.ResetStoneUsedEntity();
		
		// Set last update to now
		PlayerPrefs.SetString("LastAnalyticTime",DateTime.Now.ToBinary().ToString());
        // PlayerPrefs.Save writes the preference to disk at once instead of waiting for the
        // application to quit normally.
        PlayerPrefs.Save();
	}
	
	void OnDestroy()
	{
		// Clears the shared reference whenever this component is destroyed. Code reaching the
		// manager through Instance sees null afterwards.
		Instance = null;
	}
	
	/// <summary>
	/// Counts one visit of a VIP type in the stored record. Type 0 is ignored. Types 1 to 7 each
	/// raise one of visited_vip_num0 to visited_vip_num6 through a fixed mapping that is not in
	/// index order. Any other type raises nothing, but the record is still committed.
	/// </summary>
	public void StoreVIPType(int vipType)
	{
		if(vipType == 0)
		{
			return;
		}
		AnalyticEntity analyticEntity = CrazyTowerDatabaseHelper.Instance.GetAnalyticEntity();
		
		// Seven slots, one per visited_vip_num counter. The array is only built when no stored
		// record exists, and the loop sets each slot to 0, which is also the default for a new int
		// array.
		int vipTypeCnt = 7;
		if(analyticEntity == null)
		{
			analyticEntity = new AnalyticEntity();
			int[] visitedVipNums = new int[vipTypeCnt];
			for(int i = 0; i < vipTypeCnt; i++)
			{
				visitedVipNums[i] = 0;
			}
			analyticEntity.visited_vip_num = visitedVipNums;
		}
				
		// The mapping does not follow index order: type 6 goes to visited_vip_num0, type 4 to
		// visited_vip_num1 and type 1 to visited_vip_num4.
		switch(vipType)
		{
		// 6 BRICK
		case 6:
			analyticEntity.visited_vip_num0++;
			break;
			
		// 4 ASTERISK
		case 4:
			analyticEntity.visited_vip_num1++;
			break;
			
		// 7 JEWELRY
		case 7:
			analyticEntity.visited_vip_num2++;
			break;
			
		// 2 CAFE
		case 2:
			analyticEntity.visited_vip_num3++;
			break;
			
		// 1 CORRUGATED BOX
		case 1:
			analyticEntity.visited_vip_num4++;
			break;
			
		// 5 SANTA BOOTS
		case 5:
			analyticEntity.visited_vip_num5++;
			break;
			
		// 3 WEDDING CAKE
		case 3:
			analyticEntity.visited_vip_num6++;
			break;
		}
		
		CommitAnalyticData(analyticEntity);
	}
	
	/// <summary>
	/// Stores the given record inside a single transaction and commits it. Both SaveAnalyticEntity
	/// and StoreVIPType write through here.
	/// </summary>
	private void CommitAnalyticData(AnalyticEntity aEntity)
	{
		 Siaqodb _Siaqodb = CrazyTowerDatabase.DatabaseFactory.GetInstance();
		Transaction t = _Siaqodb.BeginTransaction();
		_Siaqodb.StoreObject(aEntity,t);
		t.Commit();
	}
}

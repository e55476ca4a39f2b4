// CrazyTowerDatabaseHelper: tenants and clerks, the user's SNS accounts and SNS friends.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameTables;
using CrazyTowerDatabase;

public partial class CrazyTowerDatabaseHelper
{
	#region Avatars
	/// <summary>
	/// Stores a colour in one int with red in the top byte, so red 255, green 128, blue 0, alpha
	/// 255 becomes 0xFF8000FF. That value is negative as an int, and UnpackColor still restores it,
	/// because each byte cast drops the sign-extended bits.
	/// </summary>
	private static int PackColor(Color32 color)
	{
		return (color.r << 24) | (color.g << 16) | (color.b << 8) | color.a;
	}

	private static Color32 UnpackColor(int value)
	{
		return new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
	}

	/// <summary>
	/// Copies every stored avatar field except the key and dimension, which SaveAvatar sets. Null
	/// SNS ids are written as empty strings.
	/// </summary>
	private static void CopyAvatar(AvatarData data, AvatarEntity entity)
	{
		entity.residential_floor = data.InvolvedFloor;
		entity.work_floor = data.WorkFloor;
		entity.localOrderInFloor = data.LocalOrderInFloor;
		entity.twitter_id = data.TwitterId ?? string.Empty;
		entity.facebook_id = data.FacebookId ?? string.Empty;
		entity.avatar_id = data.AvatarId;
		entity.name_e = data.AvatarNameE;
		entity.name_j = data.AvatarNameJ;
		entity.name_k = data.AvatarNameK;
		entity.last_name_id = data.LastNameId;
		entity.first_name_id = data.FirstNameId;
		entity.gender = data.Gender;
		entity.food = data.Food;
		entity.entertainment = data.Entertainment;
		entity.service = data.Service;
		entity.retail = data.Retail;
		entity.craziness = data.Craziness;
		entity.max_craziness = data.MaxCraziness;
		entity.work_industry = data.WorkIndustry;
		entity.favorite_industry = data.FavoriteIndustry;
		entity.avatar_type = data.AvatarType;
		entity.tension = data.Tension;
		entity.tension_time = data.TensionTime;
		entity.head_id = data.HeadId;
		entity.body_id = data.BodyId;
		entity.body_id2 = data.BodyId2;
		entity.body_id_reverse = data.BodyIdReverse;
		entity.right_arm_id = data.RightArmId;
		entity.right_arm_id2 = data.RightArmId2;
		entity.left_arm_id = data.LeftArmId;
		entity.left_arm_id2 = data.LeftArmId2;
		entity.right_leg_id = data.RightLegId;
		entity.right_leg_id2 = data.RightLegId2;
		entity.left_leg_id = data.LeftLegId;
		entity.left_leg_id2 = data.LeftLegId2;
		entity.weapon_l = data.WeaponL;
		entity.weapon_r = data.WeaponR;
		entity.deco_b = data.DecoB;
		entity.deco_h = data.DecoH;
		entity.weapon_l_reverse = data.WeaponLReverse;
		entity.weapon_r_reverse = data.WeaponRReverse;
		entity.deco_b_reverse = data.DecoBReverse;
		entity.deco_h_reverse = data.DecoHReverse;
		entity.is_body2_skin_color = data.IsBody2SkinColor;
		entity.skin_color = PackColor(data.SkinColor);
		entity.dress_color = PackColor(data.DressColor);
	}

	/// <summary>
	/// The entity's avatar_name_id becomes DataKey. DrawingFloor is the work floor for an employed
	/// avatar and the home floor otherwise. For example, NoJob with residential floor 4 draws on
	/// floor 4.
	/// </summary>
	private static AvatarData ToAvatarData(AvatarEntity entity)
	{
		AvatarData data = new AvatarData();
		data.DataKey = entity.avatar_name_id;
		data.InvolvedFloor = entity.residential_floor;
		data.WorkFloor = entity.work_floor;
		data.DrawingFloor = (entity.work_floor != Constants.AvatarRelatedConstants.NoJob) ? entity.work_floor : entity.residential_floor;
		data.LocalOrderInFloor = entity.localOrderInFloor;
		data.TwitterId = entity.twitter_id ?? string.Empty;
		data.FacebookId = entity.facebook_id ?? string.Empty;
		data.AvatarId = entity.avatar_id;
		data.AvatarNameE = entity.name_e;
		data.AvatarNameJ = entity.name_j;
		data.AvatarNameK = entity.name_k;
		data.LastNameId = entity.last_name_id;
		data.FirstNameId = entity.first_name_id;
		data.Gender = entity.gender;
		data.Food = entity.food;
		data.Entertainment = entity.entertainment;
		data.Service = entity.service;
		data.Retail = entity.retail;
		data.Craziness = entity.craziness;
		data.MaxCraziness = entity.max_craziness;
		data.WorkIndustry = entity.work_industry;
		data.FavoriteIndustry = entity.favorite_industry;
		data.AvatarType = entity.avatar_type;
		data.Tension = entity.tension;
		data.TensionTime = entity.tension_time;
		data.HeadId = entity.head_id;
		data.BodyId = entity.body_id;
		data.BodyId2 = entity.body_id2;
		data.BodyIdReverse = entity.body_id_reverse;
		data.RightArmId = entity.right_arm_id;
		data.RightArmId2 = entity.right_arm_id2;
		data.LeftArmId = entity.left_arm_id;
		data.LeftArmId2 = entity.left_arm_id2;
		data.RightLegId = entity.right_leg_id;
		data.RightLegId2 = entity.right_leg_id2;
		data.LeftLegId = entity.left_leg_id;
		data.LeftLegId2 = entity.left_leg_id2;
		data.WeaponL = entity.weapon_l;
		data.WeaponR = entity.weapon_r;
		data.DecoB = entity.deco_b;
		data.DecoH = entity.deco_h;
		data.WeaponLReverse = entity.weapon_l_reverse;
		data.WeaponRReverse = entity.weapon_r_reverse;
		data.DecoBReverse = entity.deco_b_reverse;
		data.DecoHReverse = entity.deco_h_reverse;
		data.IsBody2SkinColor = entity.is_body2_skin_color;
		data.SkinColor = UnpackColor(entity.skin_color);
		data.DressColor = UnpackColor(entity.dress_color);
		return data;
	}

	/// <summary>
	/// Rows without a key are skipped. If two rows share a key, the later one replaces the earlier.
	/// </summary>
	private static Dictionary<string, AvatarData> ToAvatarList(List<AvatarEntity> entities)
	{
		Dictionary<string, AvatarData> list = new Dictionary<string, AvatarData>();
		foreach (AvatarEntity entity in entities)
		{
			if (!string.IsNullOrEmpty(entity.avatar_name_id))
			{
				list[entity.avatar_name_id] = ToAvatarData(entity);
			}
		}
		return list;
	}

	/// <summary>
	/// Inserts or updates the row for key in CurrentDimension. The dressColor argument is written
	/// after CopyAvatar, so it overrides data.DressColor.
	/// </summary>
	private static void SaveAvatar(string key, AvatarData data, Color32 dressColor)
	{
		int dim = CurrentDimension;
		AvatarEntity entity = AvatarEntityManager.GetEntity(key, dim);
		if (entity == null)
		{
			entity = new AvatarEntity();
			entity.avatar_name_id = key;
			entity.dimension = dim;
		}
		CopyAvatar(data, entity);
		entity.dress_color = PackColor(dressColor);
		bool insertionFail = false;
		AvatarEntityManager.SaveEntity(entity, ref insertionFail);
	}

	// The dimension is read afresh: floor moves made before become the floors' keys first.
	public Dictionary<string, AvatarData> SelectAvatarList(int dim)
	{
		ApplyFloorMoves(dim);
		bool didRecovery = false;
		List<AvatarEntity> entities = AvatarEntityManager.GetEntities(ref didRecovery, dim) ?? new List<AvatarEntity>();
		// The |= keeps didAvatarRecovery set once any call has recovered rows.
		didAvatarRecovery |= didRecovery;

		// a clerk whose shop no longer stands loses the job
		List<int> shops = FloorEntityManager.GetEntities(dim).Where(floor => IsShopType(floor.floor_type)).Select(floor => floor.floor_seq).ToList();
		// For example, a clerk with work_floor 5 is released when the shops stand only on floors 2
		// and 7. Their work_floor becomes NoJob and work_industry becomes -1.
		List<AvatarEntity> jobless = entities.Where(avatar => avatar.work_floor != Constants.AvatarRelatedConstants.NoJob && !shops.Contains(avatar.work_floor)).ToList();
		foreach (AvatarEntity avatar in jobless)
		{
			avatar.work_floor = Constants.AvatarRelatedConstants.NoJob;
			avatar.work_industry = -1;
		}
		if (jobless.Count > 0)
		{
			// Only the changed rows are written back. The list returned below is built from the
			// same edited entities, so it already shows them as jobless.
			AvatarEntityManager.SaveEntities(jobless);
			didWorkerRecovery = true;
		}
		return ToAvatarList(entities);
	}

	public Dictionary<string, AvatarData> SelectFriendAvatarList()
	{
		// Reads the avatars of the friend's tower dimension rather than the player's own.
		return ToAvatarList(AvatarEntityManager.GetFriendEntities(MoveTowerDimension.Instance.FriendDimension));
	}

	public void InsertAvatarInfo(AvatarData data, Color32 dressColor)
	{
		// A new avatar is keyed by its own DataKey.
		SaveAvatar(data.DataKey, data, dressColor);
	}

	public void UpdateAvatar(string key, AvatarData data)
	{
		SaveAvatar(key, data, data.DressColor);
	}

	/// <summary>
	/// The controller's current dress colour is copied into the data object as well as the row, and
	/// the controller's AvatarId is used as the key.
	/// </summary>
	public void UpdateAvatarColor(AvatarController avatar)
	{
		AvatarData data = avatar.GetAvatarData;
		data.DressColor = avatar.DressColor;
		SaveAvatar(avatar.AvatarId, data, avatar.DressColor);
	}

	public void DeleteAvatar(string key)
	{
		// An unknown key is ignored.
		AvatarEntity entity = AvatarEntityManager.GetEntity(key, CurrentDimension);
		if (entity != null)
		{
			Delete(entity);
		}
	}

	public void UpdateAvatarTension(AvatarData data)
	{
		// Only tension and tension_time change, and nothing happens when the avatar has no row in
		// the current dimension.
		AvatarEntity entity = AvatarEntityManager.GetEntity(data.DataKey, CurrentDimension);
		if (entity == null)
		{
			return;
		}
		entity.tension = data.Tension;
		entity.tension_time = data.TensionTime;
		bool insertionFail = false;
		AvatarEntityManager.SaveEntity(entity, ref insertionFail);
	}

	public void MaximizeAvatarTension()
	{
		bool didRecovery = false;
		List<AvatarEntity> entities = AvatarEntityManager.GetEntities(ref didRecovery, CurrentDimension);
		foreach (AvatarEntity entity in entities)
		{
			// Every avatar of the current dimension turns Crazy, with its tension_time set to one
			// hour after the local time now.
			entity.tension = (int)Tension.Crazy;
			entity.tension_time = DateTime.Now.AddHours(1);
		}
		AvatarEntityManager.SaveEntities(entities);
	}

	public List<string> SelectCoworkAvatarIdList()
	{
		return AvatarEntityManager.GetCoworkAvatarList().Select(avatar => avatar.avatar_name_id).ToList();
	}
	#endregion

	#region SNS
	public void InsertUserFacebookInfo(string userId, string userName)
	{
		// Updates only this user's Facebook id and name in the shared misc row and leaves the
		// Twitter fields as they are.
		UpdateMiscell(miscell =>
		{
			miscell.facebook_id = userId;
			miscell.facebook_name = userName;
		});
	}

	public void InsertUserTwitterInfo(string userId, string userName)
	{
		UpdateMiscell(miscell =>
		{
			miscell.twitter_id = userId;
			miscell.twitter_name = userName;
		});
	}

	public void RemoveFacebookUserId()
	{
		// Signing out is stored as empty strings rather than by deleting the fields.
		InsertUserFacebookInfo(string.Empty, string.Empty);
	}

	public void RemoveTwitterUserId()
	{
		InsertUserTwitterInfo(string.Empty, string.Empty);
	}

	public string SelectUserSNSName(bool isFacebook)
	{
		MiscellEntity miscell = LoadMiscell();
		// Returns the Facebook name when isFacebook is true and the Twitter name otherwise.
		return isFacebook ? miscell.facebook_name : miscell.twitter_name;
	}

	// friends already living in the tower
	public List<string> SelectFacebookFriends()
	{
		// These ids come from the tenants' avatar rows.
		return AvatarEntityManager.GetFacebookIdList();
	}

	public List<string> SelectTwitterFollowers()
	{
		return AvatarEntityManager.GetTwitterIdList();
	}

	// friends found on the SNS that do not live in the tower yet
	public List<string> SelectTemporalFacebook()
	{
		return SNSFriendsEntityManager.GetFacebookFriendCount().Select(friend => friend.sns_id).ToList();
	}

	public List<string> SelectTemporalTwitter()
	{
		return SNSFriendsEntityManager.GetTwitterFriendCount().Select(friend => friend.sns_id).ToList();
	}

	public void InsertProvisionalFacebookFriend(string snsId)
	{
		InsertProvisionalFriend(snsId, SNSFriendsEntityManager.TypeFacebook);
	}

	public void InsertProvisionalTwitterFriend(string snsId)
	{
		InsertProvisionalFriend(snsId, SNSFriendsEntityManager.TypeTwitter);
	}

	private static void InsertProvisionalFriend(string snsId, int snsType)
	{
		// Records a friend found on the SNS in the friends table, with sns_type telling which
		// service it came from.
		SNSFriendsEntity entity = new SNSFriendsEntity();
		entity.sns_id = snsId;
		entity.sns_type = snsType;
		SNSFriendsEntityManager.SaveEntity(entity);
	}

	public List<string> SelectFacebookIdlist()
	{
		// Union drops repeats and keeps first-seen order. For example, tenants [a, b] and found
		// friends [b, c] give [a, b, c].
		return SelectFacebookFriends().Union(SelectTemporalFacebook()).ToList();
	}

	public List<string> SelectTwitterIdlist()
	{
		return SelectTwitterFollowers().Union(SelectTemporalTwitter()).ToList();
	}
	#endregion
}

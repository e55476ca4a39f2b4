// CrazyTowerDatabaseHelper: battle scores, read notices, the jewel box, URL-scheme promotions, bought items.
using System;
using System.Collections.Generic;
using System.Linq;
using GameTables;
using CrazyTowerDatabase;

public partial class CrazyTowerDatabaseHelper
{
	/// <summary>
	/// Number of crazy menu entries a battle score holds; SelectBattleInfo copies at most this many
	/// from the row.
	/// </summary>
	private const int CrazyMenuCount = 4;

	#region Battle
	private static BattleInfoEntity GetBattleEntity(int missionId)
	{
		// The mission's first row, or null when it has none.
		return DatabaseFactory.GetInstance().Cast<BattleInfoEntity>().Where(battle => battle.mission_id == missionId).FirstOrDefault();
	}

	/// <summary>
	/// With no row for the mission, the score comes back as init left it. A stored crazy_menu
	/// longer than CrazyMenuCount is cut, and a shorter one fills only its own entries.
	/// </summary>
	public BattleScoreData SelectBattleInfo(int missionId)
	{
		BattleScoreData score = new BattleScoreData();
		score.init(missionId, CrazyMenuCount);
		BattleInfoEntity entity = GetBattleEntity(missionId);
		if (entity != null)
		{
			score.Attack = entity.attack;
			score.Win = entity.win;
			score.Lose = entity.lose;
			score.Item = entity.item;
			score.Progress = entity.progress;
			for (int i = 0; entity.crazy_menu != null && i < Math.Min(entity.crazy_menu.Length, CrazyMenuCount); i++)
			{
				score.setCrazyMenu(i, entity.crazy_menu[i]);
			}
		}
		return score;
	}

	public void InsertBattleInfo(BattleScoreData score)
	{
		// Upsert keyed by score.UID.
		BattleInfoEntity entity = GetBattleEntity(score.UID);
		if (entity == null)
		{
			entity = new BattleInfoEntity();
			entity.mission_id = score.UID;
		}
		entity.attack = score.Attack;
		entity.win = score.Win;
		entity.lose = score.Lose;
		entity.item = score.Item;
		entity.progress = score.Progress;
		// Cloned, so the row does not share the score's array.
		entity.crazy_menu = (int[])score.CrazyMenuList.Clone();
		Store(entity);
	}
	#endregion

	#region Notices
	public bool IsNoticeRead(string noticeId)
	{
		// A notice counts as read once a row with its id exists.
		return PublicNoticeBoxEntityManager.GetEntity(noticeId) != null;
	}

	public void InsertPublicNoticeId(string noticeId)
	{
		if (!IsNoticeRead(noticeId))
		{
			PublicNoticeBoxEntity entity = new PublicNoticeBoxEntity();
			entity.notice_id = noticeId;
			PublicNoticeBoxEntityManager.SaveEntity(entity);
		}
	}
	#endregion

	#region Jewel box
	// The gift taken from the server and not yet committed back to it.
	public void InsertJewelBoxObject(UISupportController.JewelBoxObject jewelBox)
	{
		// Upsert by request id: a box with the same request id is overwritten, not duplicated.
		JewelBoxEntity entity = LoadAll<JewelBoxEntity>().FirstOrDefault(box => box.request_id == jewelBox.requestId) ?? new JewelBoxEntity();
		entity.request_id = jewelBox.requestId;
		entity.jewel_type = jewelBox.jewelType;
		entity.message = jewelBox.message;
		entity.jewel_value = jewelBox.jewelValue;
		Store(entity);
	}

	public UISupportController.JewelBoxObject SelectJewelBoxObject()
	{
		// The first stored box, or null when there is none.
		JewelBoxEntity entity = LoadAll<JewelBoxEntity>().FirstOrDefault();
		if (entity == null)
		{
			return null;
		}
		UISupportController.JewelBoxObject jewelBox = new UISupportController.JewelBoxObject();
		jewelBox.requestId = entity.request_id;
		jewelBox.jewelType = entity.jewel_type;
		jewelBox.message = entity.message;
		jewelBox.jewelValue = entity.jewel_value;
		return jewelBox;
	}

	public void DeleteJewelBoxObect(string requestId)
	{
		// Deletes every row with this request id, each in its own transaction. LoadAll has already
		// copied the rows into a list, so deleting while iterating is fine.
		foreach (JewelBoxEntity entity in LoadAll<JewelBoxEntity>().Where(box => box.request_id == requestId))
		{
			Delete(entity);
		}
	}
	#endregion

	#region URL scheme and purchases
	/// <summary>
	/// Stored once per host name. Like InsertPurchasedItemId, it loads all rows for the check.
	/// </summary>
	public void InsertURLSchemeHost(string hostName)
	{
		if (!SelectURLSchemeHosts().Contains(hostName))
		{
			URLSchemeHostEntity entity = new URLSchemeHostEntity();
			entity.host_name = hostName;
			Store(entity);
		}
	}

	public List<string> SelectURLSchemeHosts()
	{
		return LoadAll<URLSchemeHostEntity>().Select(entity => entity.host_name).ToList();
	}

	public void InsertPurchasedItemId(string itemId)
	{
		if (!SelectPurchasedItemIdList().Contains(itemId))
		{
			PurchasedItemEntity entity = new PurchasedItemEntity();
			entity.item_id = itemId;
			Store(entity);
		}
	}

	public List<string> SelectPurchasedItemIdList()
	{
		return LoadAll<PurchasedItemEntity>().Select(entity => entity.item_id).ToList();
	}
	#endregion
}

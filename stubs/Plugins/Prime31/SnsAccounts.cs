// Stand-in for the accounts behind the Facebook and Twitter plugins: the player and friends read from <data folder>/sns_friends.json, parsed into Hashtable/ArrayList like the plugins' answers.
// File: { "facebook": { "id": "...", "name": "...", "friends": [ { "id": "...", "name": "..." } ] },
//         "twitter": { "id": ..., "name": "...", "screen_name": "...", "friends": [ { "id": ..., "name": "...", "screen_name": "...", "profile_image_url": "..." } ] } }
// An absent file or section means no friends; the player's own id and name then default.
using System.Collections;
using System.IO;
using UnityEngine;

internal static class SnsAccounts
{
	public static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "sns_friends.json"); }
	}

	public static Hashtable Me(string network)
	{
		Hashtable me = new Hashtable(Section(network));
		me.Remove("friends");
		me["id"] = me["id"] ?? "1000";
		me["name"] = me["name"] ?? "Player";
		return Complete(me, network);
	}

	public static ArrayList Friends(string network)
	{
		ArrayList friends = new ArrayList();
		ArrayList list = Section(network)["friends"] as ArrayList;
		if (list == null)
		{
			return friends;
		}
		foreach (object item in list)
		{
			Hashtable friend = item as Hashtable;
			if (friend != null && friend["id"] != null)
			{
				Hashtable copy = new Hashtable(friend);
				copy["name"] = friend["name"] ?? friend["id"].ToString();
				friends.Add(Complete(copy, network));
			}
		}
		return friends;
	}

	private static Hashtable Complete(Hashtable user, string network)
	{
		if (network == "twitter")
		{
			user["screen_name"] = user["screen_name"] ?? user["name"];
			user["profile_image_url"] = user["profile_image_url"] ?? string.Empty;
		}
		return user;
	}

	private static Hashtable Section(string network)
	{
		Hashtable root = Prime31Json.Load(FilePath) as Hashtable;
		return (root == null ? null : root[network] as Hashtable) ?? new Hashtable();
	}
}

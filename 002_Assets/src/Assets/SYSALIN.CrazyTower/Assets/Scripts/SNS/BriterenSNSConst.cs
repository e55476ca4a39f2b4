// Base of the SNS controllers: the Facebook friends and Twitter followers that can move in as tenants (kept in
// PlayerPrefs so that a later run lists them again), the login flags and the state of a post.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class BriterenSNSConst : MonoBehaviour
{
	public enum EVENTTYPE
	{
		NONE,
		TWITTER_POST,
		FINISH_POST,
	}

	// The game's Twitter application keys are not shipped.
	public static readonly string OAuthConsumerKey = string.Empty;
	public static readonly string OAuthConsumerSecret = string.Empty;

	const string FacebookFriendsKey = "SNSFacebookFriends";
	const string TwitterFollowersKey = "SNSTwitterFollowers";

	// id -> name of the friends not yet living in the tower.
	public static Dictionary<string, string> FacebookFriends = new Dictionary<string, string>();
	public static Dictionary<string, string> TwitterFollowers = new Dictionary<string, string>();
	public static int TotalUsableTwitterFollowersNo;
	public static bool IsFromAvatarAddition;
	public static bool IsFacebookLoggedIn;
	public static bool IsTwitterLoggedIn;

	protected string TitleStr = string.Empty;
	protected string TextStr = string.Empty;
	protected int rewardJewelValue;
	protected UIPopUpMenu uiPopUpMenu;
	protected bool FaceBookLoginSucceed;
	protected bool FaceBookPosSucceed;
	protected bool IsReadyToFeedFacebook;
	protected bool NowLoginPosTwitter;
	// Where a post goes: [0] Facebook, [1] Twitter.
	protected bool[] SendFlag = new bool[2];
	protected EVENTTYPE Type;
	protected BriterenSNSPopUp PopUpScr;
	protected string UserFacebookName = string.Empty;
	protected string UserTwitterName = string.Empty;

	public static int GetFacebookFriendsNum()
	{
		return FacebookFriends.Count;
	}

	public static int GetTwitterFollowersNum()
	{
		return TwitterFollowers.Count;
	}

	// Refills an empty list from the last one kept, drops the friends who have since become tenants, and keeps the result.
	public static void ResoreSNSFriends()
	{
		Restore(FacebookFriends, FacebookFriendsKey, CrazyTowerDatabaseHelper.Instance.SelectFacebookFriends());
		Restore(TwitterFollowers, TwitterFollowersKey, CrazyTowerDatabaseHelper.Instance.SelectTwitterFollowers());
	}

	// After new followers were read: drops those who are already tenants and keeps the list.
	public static void RebuildTwitterFollowers()
	{
		Restore(TwitterFollowers, TwitterFollowersKey, CrazyTowerDatabaseHelper.Instance.SelectTwitterFollowers());
	}

	// Turns the \uXXXX escapes that the SNS answers may carry into characters.
	public static string DecodeUTF16(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		return Regex.Replace(text, @"\\u([0-9A-Fa-f]{4})", m => ((char)int.Parse(m.Groups[1].Value, NumberStyles.HexNumber)).ToString());
	}

	// A friend who moved in is no longer offered.
	protected static void RemoveSNSFriend(string id, bool isFacebook)
	{
		if (isFacebook)
		{
			FacebookFriends.Remove(id);
			Save(FacebookFriends, FacebookFriendsKey);
		}
		else
		{
			TwitterFollowers.Remove(id);
			Save(TwitterFollowers, TwitterFollowersKey);
		}
	}

	static void Restore(Dictionary<string, string> friends, string key, List<string> tenants)
	{
		if (friends.Count == 0)
		{
			foreach (string line in PlayerPrefs.GetString(key, string.Empty).Split('\n'))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0)
				{
					friends[line.Substring(0, tab)] = line.Substring(tab + 1);
				}
			}
		}
		if (tenants != null)
		{
			foreach (string id in tenants)
			{
				friends.Remove(id);
			}
		}
		Save(friends, key);
	}

	static void Save(Dictionary<string, string> friends, string key)
	{
		StringBuilder text = new StringBuilder();
		foreach (KeyValuePair<string, string> friend in friends)
		{
			string name = (friend.Value ?? string.Empty).Replace('\t', ' ').Replace('\n', ' ');
			text.Append(friend.Key).Append('\t').Append(name).Append('\n');
		}
		PlayerPrefs.SetString(key, text.ToString());
		PlayerPrefs.Save();
	}
}

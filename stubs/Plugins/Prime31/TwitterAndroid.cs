// Stand-in for prime31's TwitterAndroid: a plain sign-in; the login dialog always signs in, API 1.1 requests answer from sns_friends.json (see SnsAccounts), posts succeed.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class TwitterAndroid
{
	private static bool loggedIn;
	private static long postCount;

	public static void init(string consumerKey, string consumerSecret)
	{
	}

	public static bool isLoggedIn()
	{
		return loggedIn;
	}

	public static void showLoginDialog()
	{
		loggedIn = true;
		TwitterAndroidManager.RaiseLoginSucceeded(SnsAccounts.Me("twitter")["screen_name"].ToString());
	}

	public static void logout()
	{
		loggedIn = false;
	}

	public static void postUpdate(string status)
	{
		performRequest("post", "/1.1/statuses/update.json", new Dictionary<string, string> { { "status", status } });
	}

	/// <summary>
	/// Each answer is raised before this call returns; the real plugin sends the web request and
	/// answers later through TwitterAndroidManager's events.
	/// </summary>
	public static void performRequest(string methodType, string path, Dictionary<string, string> parameters)
	{
		if (!loggedIn)
		{
			TwitterAndroidManager.RaiseRequestFailed("not logged in");
			return;
		}
		if (path == "/1.1/account/verify_credentials.json")
		{
			TwitterAndroidManager.RaiseRequestSucceeded(SnsAccounts.Me("twitter"));
		}
		else if (path == "/1.1/friends/ids.json")
		{
			ArrayList ids = new ArrayList();
			foreach (Hashtable friend in SnsAccounts.Friends("twitter"))
			{
				ids.Add(friend["id"]);
			}
			Hashtable answer = new Hashtable();
			answer["ids"] = ids;
			answer["next_cursor"] = 0L;
			TwitterAndroidManager.RaiseRequestSucceeded(answer);
		}
		else if (path == "/1.1/users/lookup.json")
		{
			List<string> wanted = new List<string>(parameters["user_id"].Split(','));
			ArrayList users = new ArrayList();
			foreach (Hashtable friend in SnsAccounts.Friends("twitter"))
			{
				if (wanted.Contains(friend["id"].ToString()))
				{
					users.Add(friend);
				}
			}
			TwitterAndroidManager.RaiseRequestSucceeded(users);
		}
		else if (path == "/1.1/statuses/update.json")
		{
			postCount++;
			Debug.Log("TwitterAndroid stand-in: posted \"" + parameters["status"] + "\"");
			Hashtable tweet = new Hashtable();
			tweet["id"] = postCount;
			tweet["text"] = parameters["status"];
			tweet["user"] = SnsAccounts.Me("twitter");
			TwitterAndroidManager.RaiseRequestSucceeded(tweet);
		}
		else
		{
			TwitterAndroidManager.RaiseRequestFailed("the stand-in has no answer for " + methodType + " " + path);
		}
	}
}

// Stand-in for prime31's FacebookAndroid: a plain sign-in; login always opens a session, graph requests answer from sns_friends.json (see SnsAccounts), posts succeed.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class FacebookAndroid
{
	private static bool sessionValid;
	private static int postCount;

	public static void init()
	{
	}

	public static void login()
	{
		sessionValid = true;
		FacebookManager.RaiseSessionOpened();
	}

	public static void logout()
	{
		sessionValid = false;
	}

	public static bool isSessionValid()
	{
		return sessionValid;
	}

	public static string getAccessToken()
	{
		// A fixed placeholder string stands in for the access token, which prime31's plugin gets
		// from Facebook's session.
		return sessionValid ? "stand-in-session" : string.Empty;
	}

	public static void graphRequest(string graphPath, string httpMethod, Dictionary<string, string> parameters)
	{
		if (!sessionValid)
		{
			FacebookManager.RaiseGraphRequestFailed("no open session");
			return;
		}
		string path = graphPath.Trim('/');
		Hashtable me = SnsAccounts.Me("facebook");
		if (httpMethod.ToLowerInvariant() == "post")
		{
			postCount++;
			Debug.Log("FacebookAndroid stand-in: posted to " + path);
			Hashtable posted = new Hashtable();
			posted["id"] = me["id"] + "_" + postCount;
			FacebookManager.RaiseGraphRequestCompleted(posted);
		}
		else if (path == "me")
		{
			FacebookManager.RaiseGraphRequestCompleted(me);
		}
		else if (path == "me/friends")
		{
			Hashtable friends = new Hashtable();
			friends["data"] = SnsAccounts.Friends("facebook");
			FacebookManager.RaiseGraphRequestCompleted(friends);
		}
		else
		{
			FacebookManager.RaiseGraphRequestFailed("the stand-in has no answer for " + graphPath);
		}
	}
}

// Stand-in for prime31's TwitterAndroidManager: the static events through which TwitterAndroid's answers reach the game.
using System;

public class TwitterAndroidManager : Prime31Manager<TwitterAndroidManager>
{
	public static event Action<string> loginDidSucceedEvent;
	public static event Action<string> loginDidFailEvent;
	public static event Action<object> requestSucceededEvent;
	public static event Action<string> requestFailedEvent;

	internal static void RaiseLoginSucceeded(string username)
	{
		Post(() => { if (loginDidSucceedEvent != null) loginDidSucceedEvent(username); });
	}

	internal static void RaiseRequestSucceeded(object response)
	{
		Post(() => { if (requestSucceededEvent != null) requestSucceededEvent(response); });
	}

	internal static void RaiseRequestFailed(string error)
	{
		Post(() => { if (requestFailedEvent != null) requestFailedEvent(error); });
	}
}

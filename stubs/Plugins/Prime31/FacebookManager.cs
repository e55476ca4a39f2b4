// Stand-in for prime31's FacebookManager: the static events through which FacebookAndroid's answers reach the game.
using System;

public class FacebookManager : Prime31Manager<FacebookManager>
{
	public static event Action sessionOpenedEvent;
	/// <summary>
	/// Nothing in this stub raises loginFailedEvent or either dialog event.
	/// </summary>
	public static event Action<string> loginFailedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;
	public static event Action<string> dialogFailedEvent;
	public static event Action<object> graphRequestCompletedEvent;
	public static event Action<string> graphRequestFailedEvent;

	internal static void RaiseSessionOpened()
	{
		Post(() => { if (sessionOpenedEvent != null) sessionOpenedEvent(); });
	}

	internal static void RaiseGraphRequestCompleted(object response)
	{
		Post(() => { if (graphRequestCompletedEvent != null) graphRequestCompletedEvent(response); });
	}

	internal static void RaiseGraphRequestFailed(string error)
	{
		Post(() => { if (graphRequestFailedEvent != null) graphRequestFailedEvent(error); });
	}
}

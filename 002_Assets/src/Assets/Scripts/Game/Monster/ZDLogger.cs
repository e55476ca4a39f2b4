// The game's own debug logger: hands a message to the engine's Debug log at the level asked for.
using UnityEngine;

public static class ZDLogger
{
	public enum ELog
	{
		eNormal,
		eWarning,
		eError,
	}

	public static void DebugLog(string message, ELog type = ELog.eNormal)
	{
		switch (type)
		{
			case ELog.eWarning:
				Debug.LogWarning(message);
				break;
			case ELog.eError:
				Debug.LogError(message);
				break;
			default:
				Debug.Log(message);
				break;
		}
	}
}

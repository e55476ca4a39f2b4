// Stand-in for UnityEngine's small enums that the game's code names.
namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11
	}

	public enum SystemLanguage
	{
		Chinese = 6, English = 10, Japanese = 22, Korean = 23, Unknown = 42
	}

	public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }
}

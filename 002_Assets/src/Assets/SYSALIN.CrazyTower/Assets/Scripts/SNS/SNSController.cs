// The one SNS object the game reaches both sign-ins through: it listens to the Facebook and Twitter plugins for the
// lifetime of the game, holds the feed texts, and makes the tenant of an SNS friend.
using System;
using UnityEngine;

public class SNSController : SNSTwitterController
{
	static SNSController self;

	// Which list a friend was picked from: true for Facebook, false for Twitter.
	public static bool IsFacebookSelected;
	public static string SNSFeedTitle = string.Empty;
	public static string SNSFeedMessage = string.Empty;
	public static int GiftJewelValue;

	/// <summary>
	/// A controller found in the scene is used as it is; only one created here is marked to survive
	/// scene loads.
	/// </summary>
	public static SNSController Instance
	{
		get
		{
			if (self == null)
			{
				self = FindObjectOfType(typeof(SNSController)) as SNSController;
				if (self == null)
				{
					GameObject go = new GameObject("SNSController");
					DontDestroyOnLoad(go);
					self = go.AddComponent<SNSController>();
				}
			}
			return self;
		}
	}

	void Awake()
	{
		// The instance that wakes last becomes the one Instance returns.
		self = this;
		if (Application.platform == RuntimePlatform.Android)
		{
			FacebookAndroid.init();
			TwitterAndroid.init(OAuthConsumerKey, OAuthConsumerSecret);
		}
		SetEventFaceBook();
		SetEventTwitter();
		FacebookManager.sessionOpenedEvent += SignInReturned;
		FacebookManager.loginFailedEvent += SignInReturned;
		TwitterAndroidManager.loginDidSucceedEvent += SignInReturned;
		TwitterAndroidManager.loginDidFailEvent += SignInReturned;
	}

	void OnDestroy()
	{
		RemoveEventFaceBook();
		RemoveEventTwitter();
		FacebookManager.sessionOpenedEvent -= SignInReturned;
		FacebookManager.loginFailedEvent -= SignInReturned;
		TwitterAndroidManager.loginDidSucceedEvent -= SignInReturned;
		TwitterAndroidManager.loginDidFailEvent -= SignInReturned;
		// Only the current instance clears the reference, so destroying a stale copy leaves the
		// live one reachable.
		if (self == this)
		{
			self = null;
		}
	}

	// A sign-in leaves the game for the SNS screen (InitController then skips the pause); once it answers, pauses count again.
	void SignInReturned()
	{
		InitController.DoNotSuspendForSNS = false;
	}

	/// <summary>
	/// For the plugin events that pass a string; the string is ignored.
	/// </summary>
	void SignInReturned(string answer)
	{
		SignInReturned();
	}

	// Shares the feed text. The plugin has no feed dialog, and a graph post would come back to SNSFaceBookController's
	// graph handler as a user-info answer, so the feed opens Facebook's share page instead; no reward follows.
	public void DoFeedFacebook()
	{
		// Without a title only the text is shared; a null text is sent as an empty quote.
		string text = string.IsNullOrEmpty(TitleStr) ? TextStr : TitleStr + "\n" + TextStr;
		Application.OpenURL("https://www.facebook.com/sharer/sharer.php?quote=" + Uri.EscapeDataString(text ?? string.Empty));
	}

	// The tenant data of the SNS friend snsId from the list picked last (IsFacebookSelected): a random look under the
	// friend's name. Null when that friend already lives in the tower.
	public static AvatarData GenerateSNSAvatar(AvatarController avatarCtrl, string snsId)
	{
		if (string.IsNullOrEmpty(snsId) || AvatarManager.AvatarDataList.ContainsKey(snsId))
		{
			return null;
		}
		string name;
		if (!(IsFacebookSelected ? FacebookFriends : TwitterFollowers).TryGetValue(snsId, out name) || string.IsNullOrEmpty(name))
		{
			name = snsId;
		}

		// The upper bound is exclusive, so gender is 1, 2 or 3.
		int gender = UnityEngine.Random.Range(1, 4);
		AvatarData avatarData = new AvatarData();
		avatarData.InitSetting();
		avatarData.InitSNSSetting();
		avatarData.Gender = gender;
		avatarData.FacebookId = IsFacebookSelected ? snsId : string.Empty;
		avatarData.TwitterId = IsFacebookSelected ? string.Empty : snsId;
		avatarData.LastNameId = snsId;
		avatarData.FirstNameId = string.Empty;
		avatarData.AvatarNameE = name;
		avatarData.AvatarNameJ = name;
		avatarData.AvatarNameK = name;

		AvatarBodyData bodyData = (AvatarBodyData)AvatarPartsManager.Instance.RandomParts(AvatarPartsData.PARTS_TYPE.eBODY, gender, true);
		AvatarHeadData headData = (AvatarHeadData)AvatarPartsManager.Instance.RandomParts(AvatarPartsData.PARTS_TYPE.eHEAD, gender, true);
		avatarData.Setup(bodyData);
		avatarData.HeadId = headData.Id;
		avatarData.AvatarId = bodyData.Id;
		// The dress colour is read back from the controller, so BuildAvatar must come first.
		avatarCtrl.BuildAvatar(avatarData, false, false);
		avatarData.DressColor = avatarCtrl.DressColor;

		// Runs last, so a friend rejected above is left untouched.
		RemoveSNSFriend(snsId, IsFacebookSelected);
		return avatarData;
	}
}

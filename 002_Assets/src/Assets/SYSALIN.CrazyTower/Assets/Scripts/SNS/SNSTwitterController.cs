/*
 * Runs the Twitter side of the social features through the TwitterAndroid plugin on Android: it
 * logs in and out, posts a feed message, and fetches the accounts the player follows along with
 * their profile images. The work is a chain of asynchronous REST requests. The code stores the
 * kind of request sent in currentRequestType, and requestSucceededEvent branches on that value to
 * parse each reply and send the next request. One chain starts from StartTwitterTransaction or a
 * successful login, records the user, filters friend ids against the local database and looks up
 * one page of them. The other chain starts from RefreshTwitterTransaction and fills
 * TwitterProfileImageURLs in batches. The iPhone cases do nothing.
 */
using UnityEngine;
using System;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameTables;

public class SNSTwitterController : SNSFaceBookController
{	
	private const int RequestType_Feed = 3;
	
	/// <summary>
	/// A value of -1 means no request is in flight; requestSucceededEvent compares this value with
	/// the RequestType_ values.
	/// </summary>
	private int currentRequestType = -1;
	/// <summary>
	/// Has no initializer, so its value is 0, which is distinct from the idle value of -1.
	/// </summary>
	private readonly int RequestType_GetFriendIdList;
	private readonly int RequestType_GetFriendInfo = 2;
	private readonly int RequestType_GetUserScreenName = 4;
	private readonly int RequestType_RefreshAllProfileImages = 100;
	private readonly int RequestType_RefreshAllProfileImagesAutho = 101;
	private readonly int RequestType_RefreshAllProfileImagesPaging = 102;
	/// <summary>
	/// Size of one page of friend ids that is sent to users/lookup in the friend chain.
	/// </summary>
	private readonly int MaxNumTwitterLookup = 50;
	/// <summary>
	/// Page index set by StartTwitterTransaction and turned into an offset into the usable id list.
	/// </summary>
	private int PageNum;
	private string idList = string.Empty;
	
	/// <summary>
	/// Keyed by Twitter user id; when an id is seen more than once, the first URL stored is kept.
	/// </summary>
	public Dictionary<string, string> TwitterProfileImageURLs = new Dictionary<string, string>();
	private bool isFriendIdTaken = false;
	private bool isFriendAddition = false;
	private int beginIndex = 0;
	
	private List<string> twitterGenericList;
	/// <summary>
	/// Comma-joined batches of up to 100 ids for the refresh chain; curLookupNum is the index of
	/// the batch currently requested.
	/// </summary>
	private List<string> twLookupList;
	private int curLookupNum = 0;
	/// <summary>
	/// Makes StartTwitterTransaction ignore calls while set; the failure handlers clear it.
	/// </summary>
	public bool IsTwitterTransactioning = false;
	
	public SNSTwitterController ()
	{
	}
	/// <summary>
	/// Must run before any request so replies reach this class; by C# event semantics, subscribing
	/// twice would deliver each reply twice.
	/// </summary>
	protected void SetEventTwitter()
	{
		switch (Application.platform)
		{
		case RuntimePlatform.Android :
			TwitterAndroidManager.loginDidSucceedEvent += loginDidSucceedEvent;
			TwitterAndroidManager.loginDidFailEvent += loginDidFailEvent;
			
			TwitterAndroidManager.requestSucceededEvent += requestSucceededEvent;
			TwitterAndroidManager.requestFailedEvent += requestFailedEvent;
			
			break;
		case RuntimePlatform.IPhonePlayer :
			break;
		}
	}
	
	protected void RemoveEventTwitter()
	{
		switch (Application.platform)
		{
		case RuntimePlatform.Android :
			TwitterAndroidManager.loginDidSucceedEvent -= loginDidSucceedEvent;
			TwitterAndroidManager.loginDidFailEvent -= loginDidFailEvent;
			
			TwitterAndroidManager.requestSucceededEvent -= requestSucceededEvent;
			TwitterAndroidManager.requestFailedEvent -= requestFailedEvent;
			
			break;
		case RuntimePlatform.IPhonePlayer :
			break;
		}
	}
	
	public static void LoginTwitter()
	{
		switch (Application.platform)
		{
		case RuntimePlatform.Android :
			TwitterAndroid.showLoginDialog();
			break;
		case RuntimePlatform.IPhonePlayer :
			break;
		}
	}
	/// <summary>
	/// After logout the plugin is initialised again with the inherited consumer key and secret; the
	/// stored user id is removed on every platform.
	/// </summary>
	public static void LogoutTwitter()
	{
		switch (Application.platform)
		{
		case RuntimePlatform.Android :
			TwitterAndroid.logout();
			TwitterAndroid.init(OAuthConsumerKey, OAuthConsumerSecret);
			break;
		case RuntimePlatform.IPhonePlayer :
			break;
		}
		
		CrazyTowerDatabaseHelper.Instance.RemoveTwitterUserId();
	}
	public void FeedTwitter(string feedId)
	{
		
		// This check runs before the platform switch; if not logged in, it starts the login and
		// returns without posting.
		if(!TwitterAndroid.isLoggedIn())
		{
			LoginTwitter();
			return;
		}
		
		TextStr = SNSController.SNSFeedMessage;
		rewardJewelValue = SNSController.GiftJewelValue;
		
		switch (Application.platform)
		{
		case RuntimePlatform.Android :		
			TwitterAndroid.postUpdate(TextStr);
			currentRequestType = RequestType_Feed;
			Type = BriterenSNSConst.EVENTTYPE.FINISH_POST;
			break;
		case RuntimePlatform.IPhonePlayer :
			break;
		}
	}
	
	/// <summary>
	/// Shows the indicator and marks the user as logged in. When opened from avatar addition it
	/// only reopens the panel; otherwise it starts the friend chain with verify_credentials.
	/// </summary>
	private void loginDidSucceedEvent(string username)
	{
		if(!UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Play();
		
		BriterenSNSConst.IsTwitterLoggedIn = true;
				
		if(IsFromAvatarAddition)
		{
			UIController.Instance.CallMenu("AddAvatarListPanel" , UIController.Instance.CurrentID);
			return;
		}
		
		currentRequestType = RequestType_GetUserScreenName;
		
		TwitterAndroid.performRequest("get", "/1.1/account/verify_credentials.json", null);
	}
	
	private void loginDidFailEvent(string error)
	{
		uiPopUpMenu = UIController.Instance.CallPopUp("NetworkErrorMsg", this);
		IsTwitterTransactioning = false;
		if(UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
	}
	
	/// <summary>
	/// Both chains share this handler. The refresh values (100–102, -1) and the friend values (4,
	/// 0, 2) never overlap, so a reply handled in the first block cannot also enter the second.
	/// </summary>
	private void requestSucceededEvent(object response)
	{
		if(response == null)
		{
			return;
		}
		
		// Refresh step 1: the verify_credentials reply supplies the screen name used to ask for
		// friend ids.
		if(currentRequestType == RequestType_RefreshAllProfileImages)
		{
			Hashtable ht = response as Hashtable;
			string screenName = ht["screen_name"].ToString();
			
			currentRequestType = RequestType_RefreshAllProfileImagesAutho;
			
		 	Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("screen_name", screenName);
			
			TwitterAndroid.performRequest("get", "/1.1/friends/ids.json", parameters);
			
		}
		else if(currentRequestType == RequestType_RefreshAllProfileImagesAutho)
		{
			Hashtable htIds = response as Hashtable;
				
			ArrayList ids = htIds["ids"] as ArrayList;
			
			string requestTarget = string.Empty;
			// Splits ids into batches of 100. With 250 ids, batches are flushed at i=100 and
			// i=200, and the final 50 are added after the loop, giving 3 batches; at i=0 nothing
			// is flushed because requestTarget is still empty.
			int num = 100;
			for(int i = 0; i < ids.Count; i++)
			{
				if(i % num == 0)
				{
					if(!string.IsNullOrEmpty(requestTarget))
					{
						if( twLookupList == null) twLookupList = new List<string>();
						twLookupList.Add(requestTarget);
					}
					requestTarget = string.Empty;
				}
				if(string.IsNullOrEmpty(requestTarget))
				{
					requestTarget = ids[i].ToString();
				}
				else
				{
					requestTarget = requestTarget + "," + ids[i].ToString();
				}
			}
			
			if(!string.IsNullOrEmpty(requestTarget))
			{
				if( twLookupList == null) twLookupList = new List<string>();
				twLookupList.Add(requestTarget);
			}
			
			// No friend ids means nothing to look up, so the chain returns to idle.
			if(twLookupList == null || twLookupList.Count == 0)
			{
				currentRequestType = -1;
				return;
			}
			
			currentRequestType = RequestType_RefreshAllProfileImagesPaging;
			
		 	Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("user_id", twLookupList[curLookupNum]);

			TwitterAndroid.performRequest("post", "/1.1/users/lookup.json", parameters);
		}
		else if(currentRequestType == RequestType_RefreshAllProfileImagesPaging)
		{
			// Each lookup reply adds image URLs and advances to the next batch; after the last
			// batch the index resets to 0 and the state returns to idle.
			ArrayList users = response as ArrayList;
			for(int i = 0; i < users.Count; i++)
			{
				Hashtable userInfo = users[i] as Hashtable;
				string id = userInfo["id"].ToString();
				string profileImageURL = userInfo["profile_image_url"].ToString();

				if(!TwitterProfileImageURLs.ContainsKey(id))
				{
					TwitterProfileImageURLs.Add(id, profileImageURL);
				}
			}
			
			curLookupNum++;
			
			if(twLookupList.Count > curLookupNum)
			{
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters.Add("user_id", twLookupList[curLookupNum]);
				
				TwitterAndroid.performRequest("post", "/1.1/users/lookup.json", parameters);
			}
			else
			{
				currentRequestType = -1;
				curLookupNum = 0;
			}
		}
		
		// Friend chain step 1: stores the user id and decoded display name in the database, then
		// requests the ids the user follows.
		if(currentRequestType == RequestType_GetUserScreenName)
		{
			Hashtable ht = response as Hashtable;
			
			string screenName = ht["screen_name"].ToString();
			string userId = ht["id"].ToString();
            UserTwitterName = ht["name"].ToString();
			UserTwitterName = BriterenSNSConst.DecodeUTF16(UserTwitterName);
			
			CrazyTowerDatabaseHelper.Instance.InsertUserTwitterInfo(userId, UserTwitterName);
			
			
			currentRequestType = RequestType_GetFriendIdList;
			
		 	Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("screen_name", screenName);
			
			TwitterAndroid.performRequest("get", "/1.1/friends/ids.json", parameters);
			
		}
		else if(currentRequestType == RequestType_GetFriendIdList)
		{
			Hashtable htIds = response as Hashtable;
				
			ArrayList ids = htIds["ids"] as ArrayList;
			
			List<string>  totalIdsList = new List<string>();
			for(int i = 0; i < ids.Count; i++)
			{
				totalIdsList.Add(ids[i].ToString());		
			}
			
			List<string> usableIdList = this.UsableTwitterFollwers(totalIdsList);
			
			// limitUserTake is 50/10 = 5, and integer division groups every five pages onto one
			// block of 50 ids. For example, PageNum 7 gives 7/5 = 1, so beginIndex is 50.
			int limitUserTake = MaxNumTwitterLookup / 10;
			
			beginIndex = PageNum / limitUserTake * MaxNumTwitterLookup;
				
			// If there are fewer usable ids than beginIndex, idList is empty. max caps the block
			// at the list end, so 70 usable ids with beginIndex 50 joins ids 50 to 69.
			idList = usableIdList.Count > beginIndex ? usableIdList[beginIndex].ToString() : string.Empty;
			int max = usableIdList.Count > (beginIndex+MaxNumTwitterLookup) ? (beginIndex+MaxNumTwitterLookup) : usableIdList.Count;
			
			for(int i = beginIndex + 1; i < max; i++)
			{
				idList = idList + ',' + usableIdList[i].ToString();
			}
			
			// Outside avatar addition the chain stops here after updating the login button and
			// syncing SNS info to the database.
			if(!IsFromAvatarAddition)
			{
				UISNSLoginUIPanelController.Instance.TwitterButton.InitSetting(0);
				CrazyTowerDatabaseHelper.Instance.SynchUserSNSInfo();
				return;
			}
			
			currentRequestType = RequestType_GetFriendInfo;
			
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("user_id", idList);
			TwitterAndroid.performRequest("post", "/1.1/users/lookup.json",parameters);
			
		}
		else if(currentRequestType == RequestType_GetFriendInfo)
		{
			// Final step: adds the decoded names to TwitterFollowers and image URLs to the
			// dictionary, keeping existing entries, then rebuilds the followers, goes idle and
			// shows the avatar list.
			ArrayList userInfoList = response as ArrayList;
			
			for(int i = 0; i < userInfoList.Count; i++)
			{
				Hashtable userInfo = userInfoList[i] as Hashtable;
				string id = userInfo["id"].ToString();
				string profileImageURL = userInfo["profile_image_url"].ToString();
				if(!BriterenSNSConst.TwitterFollowers.ContainsKey(id))
				{
					string name = BriterenSNSConst.DecodeUTF16(userInfo["name"].ToString());
					BriterenSNSConst.TwitterFollowers.Add(id, name);
				}

				if(!TwitterProfileImageURLs.ContainsKey(id))
				{
					TwitterProfileImageURLs.Add(id, profileImageURL);
				}
			}
			
			BriterenSNSConst.RebuildTwitterFollowers();
			
			currentRequestType = -1;
			
			if(UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
			
			IsFromAvatarAddition = false;
			UIAddAvatarListController.Instance.BeginToDisplayTwitterList();
		}
	}
	
	/// <summary>
	/// Clears the transaction and avatar-addition flags so a later StartTwitterTransaction can run.
	/// </summary>
	private void requestFailedEvent(string error)
	{
		uiPopUpMenu = UIController.Instance.CallPopUp("NetworkErrorMsg", this);
		IsTwitterTransactioning = false;
		if(UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
		
		IsFromAvatarAddition = false;
	}
	private void twitterLoginFailed( string error )
	{		

		NowLoginPosTwitter = false;
		
		uiPopUpMenu = UIController.Instance.CallPopUp("NetworkErrorMsg", this);
		
		if(UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
	}
	
	/// <summary>
	/// Grants rewardJewelValue jewels and shows a localized completion popup.
	/// </summary>
	private void twitterPost()
	{
		ApplicationDataManager.AppData.AddJewel(rewardJewelValue, 0, true, true);
		string postText = "Twitter " + LanguageLibrary.GetText("SNSFeedCompleted");				
		uiPopUpMenu = UIController.Instance.CallPopUp(string.Empty, postText, string.Empty, this);		
	}
	private void twitterPostFailed (string error)
	{
		Debug.Log ("<<<<<<<<<<<<twitterPostFailed>>>>>>>>>>>>");
		
		uiPopUpMenu = UIController.Instance.CallPopUp("NetworkErrorMsg", this);
		if(UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
	}
	
	private void twitterRequestDidFinishEvent(object response)
	{
		
	}
	private void twitterRequestDidFailEvent(string message)
	{
		uiPopUpMenu = UIController.Instance.CallPopUp("NetworkErrorMsg", this);
		if(UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
	}
	
	/// <summary>
	/// When not logged in, the chain continues from loginDidSucceedEvent after the login dialog
	/// succeeds.
	/// </summary>
	public void StartTwitterTransaction(int curPage)
	{
		if(IsTwitterTransactioning) return;
		
		PageNum = curPage;
		IsTwitterTransactioning = true;
		
		UIController.Instance.CallMenu("AddAvatarListPanel" , UIController.Instance.CurrentID);
		
		if(!UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Play();
		
		if(TwitterAndroid.isLoggedIn())
		{
			currentRequestType = RequestType_GetUserScreenName;
			TwitterAndroid.performRequest("get", "/1.1/account/verify_credentials.json",null);
		}
		else
		{
			LoginTwitter();
		}
	}
	
	/// <summary>
	/// Does nothing when not logged in; otherwise it starts the refresh chain.
	/// </summary>
	public void RefreshTwitterTransaction()
	{
		if(TwitterAndroid.isLoggedIn())
		{
			currentRequestType = RequestType_RefreshAllProfileImages;
			TwitterAndroid.performRequest("get", "/1.1/account/verify_credentials.json",null);
		}
	}
	
	/// <summary>
	/// The usable count is the difference in list sizes. Ids that are neither in use nor temporal
	/// are saved as provisional, and every id not in use is returned. For example, total {a,b,c,d},
	/// in use {a} and temporal {b} give a count of 3, save c and d, and return b, c and d.
	/// </summary>
	private List<string> UsableTwitterFollwers(List<string> totalList)
	{
		List<string> usingFollowers = CrazyTowerDatabaseHelper.Instance.SelectTwitterFollowers();
		List<string> temporalFollowers = CrazyTowerDatabaseHelper.Instance.SelectTemporalTwitter();
		
		BriterenSNSConst.TotalUsableTwitterFollowersNo = totalList.Count - usingFollowers.Count;	
		
		if(BriterenSNSConst.TotalUsableTwitterFollowersNo <= 0)
		{
			List<string> emptyList = new List<string>();
			return emptyList;
		}
		
		List<string> donotInsertList = usingFollowers.Union(temporalFollowers).ToList<string>();
	
		IEnumerable<string> donotInserts = totalList.Where(entity => !donotInsertList.Contains(entity));
		foreach(string entity in donotInserts)
		{
			CrazyTowerDatabaseHelper.Instance.InsertProvisionalTwitterFriend (entity);
		}
		
		IEnumerable<string> usableIdList = totalList.Where(entity => !usingFollowers.Contains(entity));
		return usableIdList.ToList<string>();		
	}
	
	/// <summary>
	/// Falls back to the name stored in the database and caches it in UserTwitterName.
	/// </summary>
	public string GetUserTwitterName()
	{
		string name = UserTwitterName;
		if(string.IsNullOrEmpty(name))
		{
			name = CrazyTowerDatabaseHelper.Instance.SelectUserSNSName(false);
			UserTwitterName = name;
		}
		return name;
	}

}

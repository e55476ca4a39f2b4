/*
 * Handles Facebook login, friend import and feed results on Android through FacebookManager events
 * and FacebookAndroid calls. The iPhone cases of its platform switches are empty. Once
 * SetEventFaceBook has attached the handlers, a login or StartFacebookTransaction sends a
 * /me/friends graph request. Its reply records new friends and stores unknown ids as provisional
 * friends, then a /me request follows. The shared androidGraphRequestType field tells the one
 * success handler which reply it is reading, so the two requests must run in turn. Failures show a
 * popup or just stop the loading indicator.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameTables;

public class SNSFaceBookController : BriterenSNSConst
{
	/// <summary>
	/// Values stored in androidGraphRequestType; they only need to differ from each other.
	/// </summary>
	private readonly int androidGraphRequest_getFacebookUserInfo = 1;
	private readonly int androidGraphRequest_getFacebookFriendInfo = 2;
	
	private int androidGraphRequestType;
	private string androidSessionToken = string.Empty;
	
	public SNSFaceBookController ()
	{
	}
	/// <summary>
	/// Must run before login so the handlers receive results. RemoveEventFaceBook detaches the same
	/// six handlers, and calling this twice would deliver each event twice.
	/// </summary>
	protected void SetEventFaceBook()
	{
		switch (Application.platform)
		{
		case RuntimePlatform.Android :
			FacebookManager.sessionOpenedEvent += authDidSucceedEvent;
			FacebookManager.loginFailedEvent += authDidFailEvent;
			FacebookManager.dialogCompletedWithUrlEvent += dialogDidSucceedEvent;
			FacebookManager.dialogFailedEvent += dialogDidFailEvent;
			FacebookManager.graphRequestCompletedEvent += graphRequestDidSucceedEvent;
			FacebookManager.graphRequestFailedEvent += graphRequestDidFailEvent;
			break;
		case RuntimePlatform.IPhonePlayer :
			break;
		}
	}
	protected void RemoveEventFaceBook()
	{
		switch (Application.platform)
		{
		case RuntimePlatform.Android :
			FacebookManager.sessionOpenedEvent -= authDidSucceedEvent;
			FacebookManager.loginFailedEvent -= authDidFailEvent;
			FacebookManager.dialogCompletedWithUrlEvent -= dialogDidSucceedEvent;
			FacebookManager.dialogFailedEvent -= dialogDidFailEvent;
			FacebookManager.graphRequestCompletedEvent -= graphRequestDidSucceedEvent;
			FacebookManager.graphRequestFailedEvent -= graphRequestDidFailEvent;
			break;
		case RuntimePlatform.IPhonePlayer :
			break;
		}
	}
	
	public static void LoginFacebook()
	{
		switch (Application.platform)
		{
		case RuntimePlatform.Android :
			// With a session already open, no login runs, so sessionOpenedEvent is not raised from
			// here.
			if(FacebookAndroid.isSessionValid()) return;
			FacebookAndroid.login();
			break;
		case RuntimePlatform.IPhonePlayer :
			break;
		}
	}
	
	public static void LogoutFacebook()
	{
		switch (Application.platform)
		{
		case RuntimePlatform.Android :
			if(FacebookAndroid.isSessionValid()) FacebookAndroid.logout();
			// The stored Facebook user id is removed on Android even when no session was open.
			CrazyTowerDatabaseHelper.Instance.RemoveFacebookUserId();
			break;
		case RuntimePlatform.IPhonePlayer :
			break;
		}
	}
	/// <summary>
	/// Without a valid session this only starts a login and returns. Otherwise it copies the title,
	/// text and jewel reward from SNSController; PostFacebookSuccesssful later pays out that
	/// reward.
	/// </summary>
	public void FeedFacebook(string feedId)
	{
		if(!FacebookAndroid.isSessionValid())
		{
			LoginFacebook();
			return;
		}
		
		TitleStr = SNSController.SNSFeedTitle;
		TextStr = SNSController.SNSFeedMessage;
		rewardJewelValue = SNSController.GiftJewelValue;
		
		switch (Application.platform)
		{
		case RuntimePlatform.Android :
			break;
		case RuntimePlatform.IPhonePlayer :
			break;
		}
	}
	public void TapPopUpBackButton()
	{
		uiPopUpMenu.Hide(true);
	}
	private void authDidSucceedEvent()
	{
		FaceBookLoginSucceed = true;
		BriterenSNSConst.IsFacebookLoggedIn = true;
		
		// A login made for avatar addition only opens the avatar list panel and sends no friend
		// request here.
		if(IsFromAvatarAddition)
		{
			UIController.Instance.CallMenu("AddAvatarListPanel" , UIController.Instance.CurrentID);
			return;
		}
		
		if(!UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Play();
			
		// Set before the request so graphRequestDidSucceedEvent parses the reply as a friend list.
		androidGraphRequestType = androidGraphRequest_getFacebookFriendInfo;
		androidSessionToken = FacebookAndroid.getAccessToken();
			
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("access_token", androidSessionToken);
			
		FacebookAndroid.graphRequest("/me/friends", "get", parameters);
	}
	
	/// <summary>
	/// The flag is cleared after DoFeedFacebook, so each raise of IsReadyToFeedFacebook triggers
	/// one feed.
	/// </summary>
	private void FeedFacebook()
	{
		if(IsReadyToFeedFacebook)
		{
			SNSController.Instance.DoFeedFacebook();
			IsReadyToFeedFacebook = false;
		}
	}
	private void authDidFailEvent(string error)
	{
		uiPopUpMenu = UIController.Instance.CallPopUp("NetworkErrorMsg", this);
		if(UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
	}
	
	private void dialogDidSucceedEvent(string val)
	{
		
	}
	
	private void dialogDidFailEvent(string error)
	{
		uiPopUpMenu = UIController.Instance.CallPopUp("NetworkErrorMsg", this);
		
		if(UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
	}
	
	private void dialogWasCancelledEvent()
	{
		FaceBookPosSucceed = false;
		// When SendFlag[1] is set, control moves on to a Twitter post instead of reporting a
		// failed post.
		if(SendFlag[1] == true)
		{
			Type = BriterenSNSConst.EVENTTYPE.TWITTER_POST;
		}
		else
		{
			PopUpScr.FinCommunication(BriterenSNSPopUp.ResultType.PostFailed);
		}
		
		if(UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
	}
	
	private void graphRequestDidSucceedEvent(object response)
	{		
		if(androidGraphRequestType == androidGraphRequest_getFacebookFriendInfo)
		{
			Hashtable ht = response as Hashtable;
			
			List<string> insertList = new List<string>();
			
			// Every ArrayList value in the reply is read as a list of friend tables. For each
			// friend it takes "id" and the "name" decoded with DecodeUTF16.
			foreach (DictionaryEntry de in ht)
			{
				if(de.Value is ArrayList)
				{
					foreach (Hashtable friendHt in de.Value as ArrayList)
					{
						string id = null;
						string nameStr = null;
						
						foreach (DictionaryEntry fde in friendHt)
						{
							if(fde.Key.ToString().Equals("id"))
							{
								id = fde.Value.ToString();
							}
							else if(fde.Key.ToString().Equals("name"))
							{
								string temp = fde.Value.ToString();
								nameStr = BriterenSNSConst.DecodeUTF16(temp);
							}
						}
						
						// Only ids not yet in FacebookFriends are added there and to insertList,
						// so repeated imports add just the new friends.
						if(!BriterenSNSConst.FacebookFriends.ContainsKey(id) && !string.IsNullOrEmpty(id))
						{
							BriterenSNSConst.FacebookFriends.Add(id, nameStr);
							insertList.Add (id);						
						}
					}
				}
			}
			
			List<string> facebookFriends = CrazyTowerDatabaseHelper.Instance.SelectFacebookFriends ();
			List<string> temporalfacebookFirends = CrazyTowerDatabaseHelper.Instance.SelectTemporalFacebook ();
			// Example: insertList {a, b, c}, stored friends {a}, temporal friends {b}; only c is
			// inserted as a provisional friend.
			List<string> donotInsertList = facebookFriends.Union(temporalfacebookFirends).ToList<string>();
			
			IEnumerable<string> donotInserts = insertList.Where(entity => !donotInsertList.Contains(entity));
			foreach(string entity in donotInserts)
			{
				CrazyTowerDatabaseHelper.Instance.InsertProvisionalFacebookFriend (entity);
			}
			
			// Switching the mode before the /me request makes the next reply go to the user-info
			// branch, chaining the second request after the first.
			androidGraphRequestType = androidGraphRequest_getFacebookUserInfo;
		 	androidSessionToken = FacebookAndroid.getAccessToken();
				
		 	Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("access_token", androidSessionToken);
				
		 	FacebookAndroid.graphRequest("/me", "get",parameters);
				
		}
		else if(androidGraphRequestType == androidGraphRequest_getFacebookUserInfo)
		{	
			string userid = string.Empty;
            string name = string.Empty;
            Hashtable result = response as Hashtable;
            foreach (DictionaryEntry de in result)
            {
                if (de.Key.Equals("id")) userid = de.Value.ToString();
                if (de.Key.Equals("name")) name = de.Value.ToString();
            }
            
            // The decoded name is kept in memory, while InsertUserFacebookInfo receives the name
            // as received.
            UserFacebookName = BriterenSNSConst.DecodeUTF16(name);
            CrazyTowerDatabaseHelper.Instance.InsertUserFacebookInfo(userid, name);
                
            if(UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
			
			if(IsFromAvatarAddition)
			{
				// Cleared so the next login takes the normal path through the friend request.
				IsFromAvatarAddition = false;
				UIAddAvatarListController.Instance.BeginToDisplayFacebookList();
			}
			else
			{
				// The normal path updates the login button and syncs SNS info with the database.
				UISNSLoginUIPanelController.Instance.FacebookButton.InitSetting(1);
				CrazyTowerDatabaseHelper.Instance.SynchUserSNSInfo();
			}
		}
	}
	private void graphRequestDidFailEvent(string message)
	{
		if(UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
	}
	public void facebookLoginFailed( string error )
	{
		uiPopUpMenu = UIController.Instance.CallPopUp("NetworkErrorMsg", this);
		if(UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
	}
	private void facebookDialogCompleted()
	{
		FaceBookPosSucceed = true;
		PostFacebookSuccesssful();
			
		if(UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
	}
	
	private void facebookDialogDidntComplete()
	{
		FaceBookPosSucceed = false;
		
		// The reward is cleared when the dialog does not complete.
		rewardJewelValue = 0;
		
		uiPopUpMenu = UIController.Instance.CallPopUp("SNSFeedFailed", this);
		
		if(UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
	}
	
	private void facebookDialogFailed (string error)
	{
		FaceBookPosSucceed = false;
		
		rewardJewelValue = 0;
		
		uiPopUpMenu = UIController.Instance.CallPopUp("SNSFeedFailed", this);
		
		if(UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
	}
	
	private void PostFacebookSuccesssful()
	{			
		string postText = "Facebook " + LanguageLibrary.GetText("SNSFeedCompleted");										
		uiPopUpMenu = UIController.Instance.CallPopUp(string.Empty, postText, string.Empty, this);
		
		// Pays the rewardJewelValue copied in FeedFacebook, or zero if a failed dialog cleared it.
		ApplicationDataManager.AppData.AddJewel(rewardJewelValue, 0, true, true);
	}
	
	private void facebookCustomRequestFailed( string error )
	{
		Debug.LogWarning( "Custom request failed " + error );
		if(UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
	}
	
	/// <summary>
	/// Returns the cached name. When it is null or empty, it reads the name from the database and
	/// caches that result, even if that is empty too.
	/// </summary>
	public string GetUserFacebookName()
	{
		string name = UserFacebookName;
		if(string.IsNullOrEmpty(name))
		{
			name = CrazyTowerDatabaseHelper.Instance.SelectUserSNSName(true);
			UserFacebookName = name;
		}
		return name;
	}
	
	public void StartFacebookTransaction(int curPage)
	{
		if(!UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Play();
		
		// With a valid session this goes straight to the friend request. Otherwise it logs in, and
		// authDidSucceedEvent sends the same request unless the login came from avatar addition.
		if(FacebookAndroid.isSessionValid())
		{
			androidGraphRequestType = androidGraphRequest_getFacebookFriendInfo;
			androidSessionToken = FacebookAndroid.getAccessToken();
			
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("access_token", androidSessionToken);
			
			FacebookAndroid.graphRequest("/me/friends", "get",parameters);
		}
		else
		{
			LoginFacebook();
		}
	}
}

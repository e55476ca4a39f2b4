/*
 * Lists incoming friend requests and lets the player accept or reject each one. Init sets up the
 * shared scroll-view camera and the none label, then starts a coroutine that fetches the pending
 * requests for the player's GUID. The coroutine parses the JSON into FriendTowerData entries and
 * fills the scroll list with FriendTower prefab instances. Tapping an entry stores its sender in
 * targetGuid and opens a yes/no popup; either answer is sent to the server, and unless the friend
 * limit is reported the list is fetched again. popup.No records which popup is up: 0 the accept
 * prompt, 1 a network error, 2 the friend-limit notice.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;
using UnityEngine;

public class UIFriendRequestController : UISubController
{
	[SerializeField]
	public UIScrollList uiScrollList;
	[SerializeField]
	public UISpriteGroupButton next;
	[SerializeField]
	public UISpriteGroupButton back;
	[SerializeField]
	public SpriteText noneLabel;
	
	/// <summary>
	/// Requests from the last fetch; each row gets its position here as its index through
	/// InitSetting, so TapListener can look the sender up directly.
	/// </summary>
	private List<FriendTowerData> requestedList;
	
	private Camera viewCamera;
	
	/// <summary>
	/// Receiving player's id, resolved in Init and put first in the accept URL.
	/// </summary>
	private string myGuid;
	/// <summary>
	/// Sender id of the tapped request, set by TapListener and read when the answer is sent.
	/// </summary>
	private string targetGuid;
	
	#region Initail
	public override void Init()
	{
		transform.Find("Base/Title/RequestLabel").GetComponent<SpriteText>().Text = LanguageLibrary.GetText("SendFriendRequestTitle");
		HidePageButton(true);
		
		myGuid = CrazyTowerDatabaseHelper.UserGUID;
		if (string.IsNullOrEmpty(myGuid))
		{
			myGuid = CrazyTowerDatabaseHelper.Instance.SelectGUID();
			// Without a GUID neither URL can be built, so Init stops before enabling or loading
			// the list.
			if (myGuid == null) return;
		}
		
		uiScrollList.gameObject.active = true;
		
		// Set viewCamera, can set rect value for the menu.
		viewCamera = UIController.Instance.UIScrollViewCamera;
		if (viewCamera != null)
		{
			viewCamera.orthographicSize = 0.62f;
			// The viewport rect is normalized: the list spans the full width, starting 17% up the
			// screen and covering 62% of its height, matching the orthographic size.
			viewCamera.rect = new Rect(0, 0.17f, 1, 0.62f);
			if (uiScrollList != null) uiScrollList.renderCamera = viewCamera;
		}
		
		// Set noneLabel
		if (noneLabel != null)
		{
			noneLabel.Text = LanguageLibrary.GetText("NoneRequestLabel");
			noneLabel.Hide(true);
		}

		CreateRequestedFriendList();
	}
	
	public override void Close()
	{
		if (viewCamera != null)
		{
			viewCamera.enabled = false;
		}
		if (uiScrollList != null)
		{
			uiScrollList.ClearList(true);
		}
		if (UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
	}
	
	public override void End()
	{
		Close();
	}
	#endregion

	#region Events
	private IEnumerator TapListener(int index)
	{
		// The index is the row position given to InitSetting, so it maps straight into
		// requestedList; an empty sender id opens no popup.
		targetGuid = requestedList[index].FriendUid;
		if (string.IsNullOrEmpty(targetGuid)) yield break;
		
		// Show popup.
		string mes = LanguageLibrary.GetText("AcceptFriendMsg");
		popup.Setup(string.Empty, mes, string.Empty, this, true, 0, false);
		popup.No = 0;
		popup.SetupButtonText("Yes", "No");
		popup.Hide(false);
		
		yield return null;
	}
	
	protected override void TapPopUpNextButton()
	{
		popup.Hide(true);
		// Next is Yes on the accept prompt (No 0). The camera is turned off while the answer is
		// sent and comes back on when the reloaded list is built or when the friend-limit popup
		// (No 2) is dismissed.
		if (popup.No == 0)
		{
			// Accept Friend this target.
			StartCoroutine(AcceptAsFriend(true));
			viewCamera.enabled = false;
		}
		else if (popup.No == 2)
		{
			viewCamera.enabled = true;
		}
	}
	
	protected override void TapPopUpBackButton()
	{
		popup.Hide(true);
		// Back is No on the accept prompt and sends a reject answer; on other popups it only hides
		// them.
		if (popup.No == 0)
		{
			// Not allowed.
			StartCoroutine(AcceptAsFriend(false));
		}
	}
	#endregion

	#region Logics
	private void CreateRequestedFriendList()
	{
		StartCoroutine(CreateRequestedFriendListCoroutine());
	}
	
	private IEnumerator CreateRequestedFriendListCoroutine()
	{
		// The loading indicator started here is stopped either in the error branch or after the
		// rows are built.
		if (!UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Play();
		string guid = CrazyTowerDatabaseHelper.UserGUID;
		if (string.IsNullOrEmpty(guid))
		{
			guid = CrazyTowerDatabaseHelper.Instance.SelectGUID();
			if (string.IsNullOrEmpty(guid)) yield break;
		}

		string request_friend_url = Constants.URLs.friend_request_check_url + guid;
		WWW request = new WWW(request_friend_url);
		yield return request;
		
		// Old entries and rows are cleared only once the response arrives, even when it is an
		// error, so the list is empty after a failed fetch.
		if (requestedList != null) requestedList.Clear();
		if (uiScrollList != null) uiScrollList.ClearList(true);
		
		if (request.error == null)
		{
			// Parsing Data.
			JsonReader reader = new JsonReader(request.text);

			string friendCtid = string.Empty;
			string friendType = string.Empty;
			string friendName = string.Empty;
			int friendFloor = 3;
			requestedList = new List<FriendTowerData>();
			
			// Flat token walk: when a token's value equals a known key, the next Read lands on its
			// value. The locals are not reset between objects, so an object missing a key takes
			// the previous entry's value, and floor starts at 3. Every ObjectEnd token, at any
			// depth, appends one entry.
			while (reader.Read())
			{
				string jsonValue = (reader.Value != null) ? reader.Value.ToString() : string.Empty;
				string lToken = reader.Token.ToString();
				if (jsonValue.Equals("from_ctid"))
				{
					reader.Read();
					friendCtid = reader.Value.ToString();
				}
				if (jsonValue.Equals("to_ctid"))
				{
					// The recipient id is not stored; the extra Read just steps past its value.
					reader.Read();
				}
				if (jsonValue.Equals("type"))
				{
					reader.Read();
					friendType = reader.Value.ToString();
				}
				if (jsonValue.Equals("ctname"))
				{
					reader.Read();
					friendName = reader.Value.ToString();
				}
				if (jsonValue.Equals("floor"))
				{
					reader.Read();
					friendFloor = Int32.Parse(reader.Value.ToString());
				}
				if (lToken.Equals("ObjectEnd"))
				{
					FriendTowerData ftData = new FriendTowerData();
					ftData.FloorNum = friendFloor;
					ftData.FriendType = friendType;
					ftData.FriendUid = friendCtid;
					ftData.FriendName = friendName;
					requestedList.Add(ftData);
				}
			}
			
			CreateRequestedFriendListPostProcess();
		}
		else
		{
			// Show Error Message.
			string mes = LanguageLibrary.GetText("NetworkErrorMsg");
			popup.Setup(string.Empty, mes, string.Empty, this, false, 0, false);
			// Marks the network-error popup; TapPopUp handlers take no action for No 1 beyond
			// hiding it.
			popup.No = 1;
			
			if (UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
		}
	}
	
	private void CreateRequestedFriendListPostProcess()
	{
		if (requestedList == null) return;
		
		int count = requestedList.Count;
		for (int i = 0; i < count; i++)
		{
			// One FriendTower prefab instance per request; the loop index becomes the tap index.
			GameObject friend_tower = Instantiate(Resources.Load("FriendTower")) as GameObject;
			FriendTowerController request_controller = friend_tower.GetComponent<FriendTowerController>();
			if (request_controller != null)
			{
				request_controller.InitSetting(i, requestedList[i], this);
			}
			
			uiScrollList.AddItem(friend_tower);
		}
			
		// Turns the list camera back on after the accept flow turned it off.
		viewCamera.enabled = true;
			
		if (UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
		// With no requests the none label is shown in place of rows.
		if (count <= 0) if (noneLabel != null) noneLabel.Hide(false);
	}
	
	private IEnumerator AcceptAsFriend(bool isAccept = true)
	{
		// With myGuid "A" and sender "B" the query ends "A&from_ctid=B&ans=agree", or "ans=reject"
		// when isAccept is false.
		string accept_friend_url = Constants.URLs.accept_friend_request_url + myGuid + "&from_ctid=" + targetGuid;
		
		if (isAccept)
			accept_friend_url += "&ans=agree";
		else
			accept_friend_url += "&ans=reject";
			
		WWW request = new WWW(accept_friend_url);
		yield return request;
		
		if (request.error == null)
		{
			// Parsing Data.
			JsonReader reader = new JsonReader(request.text);
			bool isMaxReached = false;
			string responseValue = string.Empty;
			while (reader.Read())
			{
				string jsonValue = (reader.Value != null) ? reader.Value.ToString() : string.Empty;
				// Only the info value is examined; the literal "MAX friends" means the accept was
				// refused for the friend limit, and the list is then left as it is.
				if (jsonValue.Equals("info"))
				{
					reader.Read();

					responseValue = reader.Value.ToString();
					if (responseValue.Equals("MAX friends"))
					{
						// Show popup, notice max friends.
						string mes = LanguageLibrary.GetText("MaxFriendRequest");
						popup.Setup(string.Empty, mes, string.Empty, this, false, 0, false);
						popup.No = 2;
						popup.Hide(false);

						if (UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
						isMaxReached = true;
					}
				}
				if (jsonValue.Equals("status"))
				{
					// The status value is skipped.
					reader.Read();
				}
			}
			
			// Any other reply, including after a reject, reloads the whole list from the server.
			if (!isMaxReached)
			{
				// Ctreate new of Friend requested list.
				requestedList = new List<FriendTowerData>();
				StartCoroutine(CreateRequestedFriendListCoroutine());
			}
		}
		else
		{
			// Show Error Message.
			string mes = LanguageLibrary.GetText("NetworkErrorMsg");
			popup.Setup(string.Empty, mes, string.Empty, this, false, 0, false);
			popup.No = 1;
			
			if (UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
		}
	}
	
	/// <summary>
	/// Removes the first entry whose sender matches targetGuid and rebuilds every row locally,
	/// without a server call.
	/// </summary>
	private void RefreshCandidateList()
	{
		if (requestedList != null)
		{
			for (int i=0; i<requestedList.Count; i++)
			{
				if (requestedList[i].FriendUid.Equals(targetGuid))
				{
					requestedList.Remove(requestedList[i]);
					break;
				}
			}
			
			// Delete All and Make new.
			if (uiScrollList != null) uiScrollList.ClearList(true);
			
			int count = requestedList.Count;
			for (int i=0; i<count; i++)
			{
				GameObject friend_tower = Instantiate(Resources.Load("FriendTower")) as GameObject;
				FriendTowerController request_controller = friend_tower.GetComponent<FriendTowerController>();
				if (request_controller != null)
				{
					request_controller.InitSetting(i, requestedList[i], this);
				}
				
				uiScrollList.AddItem(friend_tower);
			}

			if (count <= 0) if (noneLabel != null) noneLabel.Hide(false);
		}
	}
	
	private IEnumerator DisapproveFriend()
	{
		yield return null;
	}
	
	public static IEnumerator CheckFriendRequest()
	{
		yield return null;
	}
	
	private void HidePageButton(bool isHidden)
	{
		// Sets the localized labels as well as visibility; Init passes true, so both paging
		// buttons stay hidden.
		if (next != null)
		{
			next.button.Text = LanguageLibrary.GetText("Next");
			next.Hide(isHidden);
		}
		if (back != null)
		{
			back.button.Text = LanguageLibrary.GetText("Back");
			back.Hide(isHidden);
		}
	}
	#endregion
}

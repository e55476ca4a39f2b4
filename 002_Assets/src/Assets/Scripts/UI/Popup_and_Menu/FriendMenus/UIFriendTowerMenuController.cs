/*
 * Shows the player's friend list and lets them visit or remove a friend. Init points the shared
 * scroll-view camera at the list, wires the add, code and request buttons to open other panels,
 * and starts a coroutine that downloads the list, parses it into the static FriendTowerDataList
 * and adds one FriendTower row per frame. Tapping a row opens a popup whose Next button visits
 * that friend's tower and whose Back button asks to remove the friend. popup.No tracks which popup
 * is up: 0 the visit/delete choice or loading message, 1 removal confirm or result, 2 network or
 * bad-client error, 3 version error. Close stops the coroutines, clears the rows and drops the
 * static list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;
using UnityEngine;

public class UIFriendTowerMenuController : UISubController
{
	[SerializeField]
	public UIScrollList			FriendTowerList;
	[SerializeField]
	public UISpriteGroupButton	add;
	[SerializeField]
	public UISpriteGroupButton	code;
	[SerializeField]
	public UISpriteGroupButton	request;
	[SerializeField]
	public SpriteText			noneLabel;
	
	/// <summary>
	/// Static, so it outlives this component; rebuilt on each fetch, set to null by Close, and
	/// indexed by the row positions passed to InitSetting.
	/// </summary>
	public static List<FriendTowerData> FriendTowerDataList = null;
	
	private Camera viewCamera;
	/// <summary>
	/// Both ids are set to the tapped friend's id; targetRemovalId feeds the delete request and
	/// targetId the visit request.
	/// </summary>
	private string targetRemovalId = string.Empty;
	private string targetId = string.Empty;

	/// <summary>
	/// Byte size below which a visit response is parsed as a short JSON status instead of being
	/// treated as a save file.
	/// </summary>
	private readonly int MaxTextSize = 100;

	public override void Init()
	{
		if (FriendTowerList == null) return;
		
		FriendTowerList.gameObject.active = true;
		
		ResetPopup();
		
		viewCamera = UIController.Instance.UIScrollViewCamera;
		
		// Set viewCamera, can set rect value for the menu.
		if (viewCamera != null)
		{
			viewCamera.orthographicSize = 0.62f;
			viewCamera.rect = new Rect(0, 0.17f, 1, 0.62f);
			FriendTowerList.renderCamera = viewCamera;
		}
		
		// Started by name so Close can stop it with StopCoroutine(string), which only stops
		// coroutines started by name.
		StartCoroutine("CreateFriendDataList");
		
		if (add != null)
		{
			// The buttons find their handler by method name on this script, so renaming an
			// OpenFriend*Panel method means changing these strings too.
			add.button.scriptWithMethodToInvoke = this;
			add.button.methodToInvoke = "OpenFriendAddPanel";
			add.button.Text = LanguageLibrary.GetText("FriendAdd");
		}
		if (code != null)
		{
			code.button.scriptWithMethodToInvoke = this;
			code.button.methodToInvoke = "OpenFriendCodePanel";
			code.button.Text = LanguageLibrary.GetText("FriendCode");
		}
		if (request != null)
		{
			request.button.scriptWithMethodToInvoke = this;
			request.button.methodToInvoke = "OpenFriendRequestPanel";
			request.button.Text = LanguageLibrary.GetText("FriendRequest");
		}
		
		// Default setting is false.
		noneLabel.Hide(true);
		
		viewCamera.enabled = true;
		
		// The flag marks a return from a friend's tower; it triggers DisplayLuckyTime once and is
		// then cleared.
		if (DisplayFriendTower.IsFromFriendTower)
		{
			CrazyTowerDatabaseHelper.Instance.DisplayLuckyTime();
		}
		DisplayFriendTower.IsFromFriendTower = false;
	}

	private IEnumerator CreateFriendDataList()
	{
		if (!UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Play();
		
		string userGuid = CrazyTowerDatabaseHelper.UserGUID;
		
		if (string.IsNullOrEmpty(userGuid))
		{
			userGuid = CrazyTowerDatabaseHelper.Instance.SelectGUID();
		}
		// Query build.
		// Query info = query of a first invoked time.
		string friend_list = Constants.URLs.friend_list_url + userGuid;
		
		// Beginning with loading.
		WWW request = new WWW(friend_list);
		yield return request;
		
		if (request.error != null)
		{
			string mes = LanguageLibrary.GetText("NetworkErrorMsg");
			popup.Setup(string.Empty, mes, string.Empty, this, false, 0, false);
			
			if (UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
			// On a network error the coroutine ends here, leaving FriendTowerDataList and the rows
			// as they were.
			yield break;
		}

		// 1. Read server list.
		JsonReader reader = new JsonReader(request.text);
		
		FriendTowerData ftData = null;
		FriendTowerDataList = new List<FriendTowerData>();

		// Tokens with a null value are structural: ObjectStart begins a fresh entry and ObjectEnd
		// adds the current one and begins another, each also calling Read once more and so
		// consuming the token after it. Other tokens are matched as property names, the next Read
		// giving the value; unknown keys are ignored.
		while (reader.Read())
		{
			if (reader.Value == null)
			{
				if (reader.Token.ToString().Equals("ObjectStart"))
				{
					reader.Read();
					ftData = new FriendTowerData();
				}
				else if (reader.Token.ToString().Equals("ObjectEnd"))
				{
					reader.Read();
					FriendTowerDataList.Add(ftData);
					ftData = new FriendTowerData();
				}
			}
			// 2. Read information of Friend Towers.
			else
			{
				if (reader.Token.ToString().Equals("PropertyName") && reader.Value.ToString().Equals("ctid"))
				{
					reader.Read();
					ftData.FriendUid = reader.Value.ToString();
				}
				else if (reader.Token.ToString().Equals("PropertyName") && reader.Value.ToString().Equals("ctname"))
				{
					reader.Read();
					ftData.FriendName = reader.Value.ToString();
				}
				else if (reader.Token.ToString().Equals("PropertyName") && reader.Value.ToString().Equals("floor"))
				{
					reader.Read();
					// Int32.Parse throws if the floor value is not an integer.
					ftData.FloorNum = Int32.Parse(reader.Value.ToString());
				}
				else if (reader.Token.ToString().Equals("PropertyName") && reader.Value.ToString().Equals("ftype"))
				{
					reader.Read();
					ftData.FriendType = reader.Value.ToString();
				}
				else
				{
					if (reader.Token.ToString().Equals("PropertyName") && reader.Value.ToString().Equals("fcode"))
					{
						reader.Read();
						ftData.TowerCode = reader.Value.ToString();
					}
					else if (reader.Token.ToString().Equals("PropertyName") && reader.Value.ToString().Equals("tw"))
					{
						reader.Read();
						ftData.TwitterId = reader.Value.ToString();
					}
					else if (reader.Token.ToString().Equals("PropertyName") && reader.Value.ToString().Equals("fb"))
					{
						reader.Read();
						ftData.FacebookId = reader.Value.ToString();
					}
				}
			}
		}
		
		// An empty list shows the none label and no rows.
		if (FriendTowerDataList.Count < 1)
		{
			noneLabel.Text = LanguageLibrary.GetText("NoneFriendLabel");
			noneLabel.Hide(false);
		}
		else
		{
			noneLabel.Hide(true);
			FriendTowerList.ClearList(true);

			// Waited on so the loading indicator stops only after every row has been added.
			yield return StartCoroutine("AddFriendsCoroutine");
		}
		
		if (UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
	}
	
	private IEnumerator AddFriendsCoroutine()
	{
		if (FriendTowerDataList == null) yield break;
		
		for (int i = 0; i < FriendTowerDataList.Count; i++)
		{
			GameObject friendTower = Instantiate(Resources.Load("FriendTower")) as GameObject;
			FriendTowerController friendTowerCtrl = friendTower.GetComponent<FriendTowerController>();
			if (friendTowerCtrl != null)
			{
				friendTowerCtrl.InitSetting(i, FriendTowerDataList[i], this);
			}
			
			FriendTowerList.AddItem(friendTower);
			// One row per frame spreads the prefab instantiation across frames; Close can stop
			// this partway by name.
			yield return null;
		}
		
		yield return null;
	}
	
	private void ResetPopup()
	{
		if (popup != null)
		{
			// Re-shows the close and Next buttons that the loading popup hides with HideButton, so
			// error popups can be dismissed.
			popup.transform.Find("Base/XButton").GetComponent<UISpriteGroupButton>().Hide(false);
			popup.transform.Find("Base/Button/NextButton").GetComponent<UISpriteGroupButton>().Hide(false);
		}
	}

	/// <summary>
	/// Unlike the code and request panels, which are called without Close, this one closes the
	/// friend menu first.
	/// </summary>
	private void OpenFriendAddPanel()
	{
		// 1. Hide and tween out.
		Close();
		
		// 2. Show new menu.
		UIController.Instance.CallMenu("FriendAddPanel", 0, true, false, true, null);
	}
	
	private void OpenFriendCodePanel()
	{
		UIController.Instance.CallMenu("FriendCodePanel", 0, true, false, true, null);
	}
	
	private void OpenFriendRequestPanel()
	{
		UIController.Instance.CallMenu("FriendRequestPanel", 0, true, false, true, null);
	}

	public override void Close()
	{
		StopCoroutine("CreateFriendDataList");
		StopCoroutine("AddFriendsCoroutine");
		
		if (viewCamera != null)
		{
			viewCamera.enabled = false;
		}
		if (FriendTowerList != null)
		{
			// Delete All.
			FriendTowerList.ClearList(true);
		}
		
		if (UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();
		FriendTowerDataList = null;
	}
	
	public override void End()
	{
		Close();
	}
	
	#region Delegate Function.
	private IEnumerator TapListener(int index)
	{
		// When IsDimMovable is false, a WaitTowerLoad popup is shown instead and popup is replaced
		// by the one CallPopUp returns.
		if (MoveTowerDimension.Instance.IsDimMovable)
		{
			string title = string.Empty;
			string friendName = FriendTowerDataList[index].FriendName;
			targetRemovalId = FriendTowerDataList[index].FriendUid;

			if (string.IsNullOrEmpty(friendName)) friendName = LanguageLibrary.GetText("MmFriend");
			// Message is floor then name, for example floor 12 gives "12F  " followed by the
			// stored name.
			string message = FriendTowerDataList[index].FloorNum.ToString() + "F  " + FriendTowerDataList[index].FriendName;

			popup.Setup(title, message, null, this, true, 0, false);
			popup.No = 0;
			popup.Hide(false);

			popup.SetupButtonText(LanguageLibrary.GetText("VisitFriendButtonLable"), LanguageLibrary.GetText("DeleteFriendButtonLable"));
			
			targetId = FriendTowerDataList[index].FriendUid;
			
			yield return null;
		}
		else
		{
			PopUpData data = PopUpLibrary.GetData("WaitTowerLoad");
			if (data != null)
			{
				string title = LanguageLibrary.GetText(data.Title);
				string message = LanguageLibrary.GetText(data.Text + "3");
				popup = UIController.Instance.CallPopUp(title, message, data.Icon, this, false, 2, true, false);
			}
		}
	}
	#endregion

	#region Call Meteor Event.
	protected override void TapPopUpNextButton()
	{
		bool isHide = true;
		
		// Next is Visit on the choice popup (No 0): the same popup turns into a button-less
		// loading message (isHide false keeps it visible), monsters are saved and the tower
		// request starts.
		if (popup.No == 0)
		{
			if (!string.IsNullOrEmpty(targetId))
			{
				// Loading panel..
				string message = LanguageLibrary.GetText("TowerFileLoadingMsg");
				popup.Setup(string.Empty, message, string.Empty, this, false, 0, false);
				popup.No = 0;
				isHide = false;
				popup.HideButton(true);
				
				if (!UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Play();
				
				MonsterManager.SaveMonster();
				ShowFriendTower(targetId);
			}
		}
		else if (popup.No == 1)
		{
			// No 1 Next runs the delete request.
			StartCoroutine(RemoveFriend());
		}
		else if (popup.No == 3)
		{
			// No 3 is the version-error popup; Next opens the app update page and restores the
			// list camera.
			CrazyTower.OpenURL_UpdateApp();
			
			if (viewCamera != null) viewCamera.enabled = true;
		}
		
		popup.Hide(isHide);
	}

	protected override void TapPopUpBackButton()
	{
		// Back is Delete on the choice popup: it swaps in the RemoveFriend confirmation as No 1,
		// or does nothing when no friend id is stored.
		if (popup.No == 0)
		{
			// Remove this friend. Show confirm popup.
			if (string.IsNullOrEmpty(targetRemovalId)) return;
			PopUpData data = PopUpLibrary.GetData("RemoveFriend");
			if (data != null)
			{
				string title = LanguageLibrary.GetText(data.Title);
				string message = LanguageLibrary.GetText(data.Text);
				popup.Setup(title, message, data.Icon, this, true, 0, false);
				popup.No = 1;
				popup.Hide(false);
			}
		}
		else if (popup.No == 1 || popup.No == 2 || popup.No == 3)
		{
			// Every other popup number re-enables the list camera and hides the popup.
			if (viewCamera != null) viewCamera.enabled = true;
			popup.Hide(true);
		}
		else
		{
			if (viewCamera != null) viewCamera.enabled = true;
			popup.Hide(true);
		}
	}

	protected override void TapPopUpCloseButton()
	{
		if (viewCamera != null) viewCamera.enabled = true;
		popup.Hide(true);
	}
	#endregion

	private IEnumerator RemoveFriend()
	{
		if (string.IsNullOrEmpty(targetRemovalId) && string.IsNullOrEmpty(CrazyTowerDatabaseHelper.UserGUID)) yield break;
		
		if (!UILoadingIndicator.Instance.IsPlaying())
		{
			UILoadingIndicator.Instance.Play();
		}
		
		// The friend's id comes first in the query and the player's GUID goes in from_ctid.
		string remove_friend_url = Constants.URLs.friend_delete_url + targetRemovalId + "&from_ctid=" + CrazyTowerDatabaseHelper.UserGUID;
		
		WWW request = new WWW(remove_friend_url);
		yield return request;
		
		// Show message pop-up.
		if (request.error == null)
		{
			// Show success pop-up.
			PopUpData data = PopUpLibrary.GetData("RemoveFriendSuccess");
			if (data != null)
			{
				string title = LanguageLibrary.GetText(data.Title);
				string message = LanguageLibrary.GetText(data.Text);
				popup.Setup(title, message, data.Icon, this, false, 0, false);
				// Success and failure popups are both marked No 1.
				popup.No = 1;
				popup.Hide(false);
			}
			
			// Refresh friend list.
			RefreshFriendList();
		}
		else
		{
			// Show alert pop-up.
			PopUpData data = PopUpLibrary.GetData("RemoveFriendFailed");
			if (data != null)
			{
				string title = LanguageLibrary.GetText(data.Title);
				string message = LanguageLibrary.GetText(data.Text);
				popup.Setup(title, message, data.Icon, this, false, 0, false);
				popup.No = 1;
				popup.Hide(false);
			}
		}
		
		if (UILoadingIndicator.Instance.IsPlaying()) UILoadingIndicator.Instance.Stop();

		yield return null;
	}

	private void RefreshFriendList()
	{
		// Removes entries whose id matches targetRemovalId, then clears and rebuilds every row so
		// each row's index again matches its list position.
		if (targetRemovalId != null)
		{
			// Delete tower from list.
			for (int i=0; i<FriendTowerDataList.Count; i++)
			{
				if (FriendTowerDataList[i].FriendUid.Equals(targetRemovalId))
				{
					FriendTowerDataList.Remove(FriendTowerDataList[i]);
				}
			}
			
			// Delete All and Make new.
			FriendTowerList.ClearList(true);
			for (int i=0; i<FriendTowerDataList.Count; i++)
			{
				GameObject friendTower = Instantiate(Resources.Load("FriendTower")) as GameObject;
				FriendTowerController ftController = friendTower.GetComponent<FriendTowerController>();
				if (ftController != null)
				{
					ftController.InitSetting(i, FriendTowerDataList[i], this);
				}
				
				FriendTowerList.AddItem(friendTower);
			}
		}
	}
	
	private void ShowFriendTower(string targetFriendCtid)
	{
		// Saves the player's floors to the local database before loading the friend's tower.
		CrazyTowerDatabaseHelper.Instance.UpdateAllTables(FloorManager.CollectSavableFloorList(true), true);
		
		StartCoroutine(DisplayFriendTowerCoroutine(targetFriendCtid));
	}
	
	private IEnumerator DisplayFriendTowerCoroutine(string targetFriendCtid)
	{
		if (string.IsNullOrEmpty(targetFriendCtid)) yield break;
		
		// Sends the app version with the friend id so the server can report a version mismatch.
		string visit_friend_url_with_id = Constants.URLs.visit_friend_url + targetFriendCtid + "&version=" + CrazyTowerDatabaseHelper.ApplicationVersion;
		
		WWW request = new WWW(visit_friend_url_with_id);
		yield return request;
		
		int jsonText = -1;

		if (request.error == null)
		{
			// Responses shorter than MaxTextSize bytes are parsed as a status; larger ones skip
			// parsing and keep -1. For example, a 40-byte body parsed to 0 shows the version
			// error, while a 5000-byte body goes straight to DownloadFriendSaveFile.
			if (request.size < MaxTextSize)
			{
				jsonText = SaveFileManager.Instance.TryToParseJson(request.text);
			}

			if (jsonText == 0)
			{
				DisplayVersionError();
			}
			else if (jsonText == 1)
			{
				DisplayBadClientError();
			}
			else if (jsonText == -1)
			{
				SaveFileManager.Instance.DownloadFriendSaveFile(request);
			}
			else
			{
				DisplayNetworkError();
			}
		}
		else
		{
			DisplayNetworkError();
		}
	}

	private void DisplayNetworkError()
	{
		// The three error displays differ only in text and No: network and bad-client use 2, where
		// Back just closes; version uses 3, where Next opens the update page. Each re-shows the
		// buttons hidden by the loading popup and stops the indicator.
		popup.Setup(string.Empty, LanguageLibrary.GetText("NetworkErrorMsg"), null, this, false, 0, false);
		ResetPopup();
		popup.No = 2;
		UILoadingIndicator.Instance.Stop();
	}

	private void DisplayVersionError()
	{
		popup.Setup(string.Empty, LanguageLibrary.GetText("AlertMsgUpdateApp1"), null, this, true, 0, false);
		ResetPopup();
		popup.No = 3;
		UILoadingIndicator.Instance.Stop();
	}

	private void DisplayBadClientError()
	{
		popup.Setup(string.Empty, LanguageLibrary.GetText("AlertMsgBadUser"), null, this, false, 0, false);
		ResetPopup();
		popup.No = 2;
		UILoadingIndicator.Instance.Stop();
	}
}

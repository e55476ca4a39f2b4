// One row of the friend lists (the "FriendTower" prefab): a friend's tower name and floors, or an SNS friend's name and
// picture on the "Thumbnail" child; a tap hands the row's index to its list's TapListener(int) coroutine.
using System;
using System.Collections;
using UnityEngine;

public class FriendTowerController : MonoBehaviour
{
	public UIButton button;
	public SpriteText nameLabel;
	public SpriteText floorLabel;
	// Seconds a picture may take to download before the row keeps its blank thumbnail.
	public float thumbnailTimeOut = 5f;

	int listIndex;
	MonoBehaviour listOwner;
	FriendTowerData friendData;

	// A friend's tower: its name (else the friend's SNS name) and floor count.
	public void InitSetting(int index, FriendTowerData data, MonoBehaviour owner)
	{
		Bind(index, data, owner);
		string name = data.FriendName;
		if (string.IsNullOrEmpty(name))
		{
			name = !string.IsNullOrEmpty(data.FacebookName) ? data.FacebookName : data.TwitterName;
		}
		if (string.IsNullOrEmpty(name))
		{
			name = LanguageLibrary.GetText("MmFriend");
		}
		SetLabels(name, data.FloorNum + "F");
	}

	// An SNS friend who can move in as a tenant: the Facebook or Twitter name; the picture follows with SettingAvatarThumbnail.
	public void SettingAvatar(int index, FriendTowerData data, MonoBehaviour owner)
	{
		Bind(index, data, owner);
		SetLabels(!string.IsNullOrEmpty(data.FacebookId) ? data.FacebookName : data.TwitterName, string.Empty);
	}

	// Loads the SNS picture of snsId (the row's Facebook or Twitter id) onto the thumbnail.
	public IEnumerator SettingAvatarThumbnail(int index, string snsId)
	{
		if (string.IsNullOrEmpty(snsId))
		{
			yield break;
		}
		string url;
		if (friendData != null && snsId == friendData.TwitterId)
		{
			if (SNSController.Instance == null || !SNSController.Instance.TwitterProfileImageURLs.TryGetValue(snsId, out url))
			{
				url = PlayerPrefs.GetString("twt" + snsId, string.Empty);
			}
		}
		else
		{
			url = "https://graph.facebook.com/" + snsId + "/picture";
		}
		Transform thumbnail = transform.Find("Thumbnail");
		if (string.IsNullOrEmpty(url) || thumbnail == null)
		{
			yield break;
		}

		WWW www = new WWW(url);
		DateTime limit = DateTime.UtcNow.AddSeconds(thumbnailTimeOut);
		while (!www.isDone && DateTime.UtcNow < limit)
		{
			yield return null;
		}
		if (!www.isDone || www.error != null)
		{
			www.Dispose();
			yield break;
		}
		MeshRenderer meshRenderer = thumbnail.GetComponent<MeshRenderer>();
		if (meshRenderer != null)
		{
			meshRenderer.material.mainTexture = www.texture;
			meshRenderer.material.color = Color.white;
		}
	}

	void Bind(int index, FriendTowerData data, MonoBehaviour owner)
	{
		listIndex = index;
		friendData = data;
		listOwner = owner;
		if (button == null)
		{
			button = GetComponent<UIButton>();
		}
		if (button == null)
		{
			button = gameObject.AddComponent<UIListItem>();
		}
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "TapButton";
	}

	void SetLabels(string name, string floor)
	{
		if (nameLabel != null)
		{
			nameLabel.Text = name ?? string.Empty;
		}
		if (floorLabel != null)
		{
			floorLabel.Text = floor;
		}
	}

	void TapButton()
	{
		if (listOwner != null)
		{
			listOwner.StartCoroutine("TapListener", listIndex);
		}
	}
}

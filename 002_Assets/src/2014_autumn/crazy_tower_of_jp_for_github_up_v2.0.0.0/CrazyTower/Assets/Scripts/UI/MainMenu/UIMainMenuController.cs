/*
 * Init hides the UI window and wires the menu buttons and the banner button. It then starts a
 * coroutine that scales the banner sprite to the screen aspect, downloads the banner texture once
 * and caches it, and sizes the banner button to the sprite. Clicking the banner opens the link URL
 * read from the database helper during the last Init.
 */
using UnityEngine;
using System.Collections;

public class UIMainMenuController : UISubController
{
	public UIMenuButton[] buttons;
	public MeshRenderer AdArea;
	public UIButton BannerButton;
	public UISimpleSprite simpleSprite;

	private Texture bannerCache = null; 
	private string targetUrl = string.Empty;

	// Use this for initialization
	public override void Init()
	{
		UIController.Instance.HideWindow (true);
		InitSetting();
		StartCoroutine (StartBannerActivity());
	}

	private IEnumerator StartBannerActivity()
	{
		float aspect = (float)Screen.height / (float)Screen.width;
		float size = aspect / (1.5f); //スケールの0.5加算分調整
		// The scale equals 1.5 × width / height; a 640×1136 screen gives 1.775 / 1.5 ≈ 1.183 and a
		// scale of about 0.845.
		float scale = 1 / size;
		simpleSprite.transform.localScale = Vector3.one * scale;

		string tempUrl = CrazyTowerDatabaseHelper.Instance.BannerPathURL;
		targetUrl = CrazyTowerDatabaseHelper.Instance.BannerLinkURL;
		
		// A cached texture skips the download on later Init calls, while targetUrl is still
		// re-read each time.
		if(bannerCache == null)
		{
			if(string.IsNullOrEmpty(tempUrl))
			{
				simpleSprite.Hide(true);
				yield break;	
			}
			
			WWW www = new WWW(tempUrl);
			yield return www;
			
			bannerCache = www.texture;
			simpleSprite.SetPoint(UIController.Instance.UICamera);
			simpleSprite.transform.localPosition = new Vector3(0f, simpleSprite.transform.localPosition.y, simpleSprite.transform.localPosition.z);
		}
		
		simpleSprite.SetTexture(bannerCache, EAnchor.eUpper_Center);
		BannerButton.Setup(simpleSprite.MeshWidth, simpleSprite.MeshHeight);
		simpleSprite.Hide(false);
		yield break;
	}

	private void InitSetting()
	{
		foreach( UIMenuButton button in buttons )
		{
			if( button != null )
			{
				button.InitSetting();
			}
		}
		if( BannerButton != null )
		{
			// The button calls OpenTargetURL by name, so renaming that method breaks the click.
			BannerButton.scriptWithMethodToInvoke = this;
			BannerButton.methodToInvoke = "OpenTargetURL";
		}
	}

	private void OpenTargetURL()
	{
		if(string.IsNullOrEmpty(targetUrl))
		{
			return;
		}
		
		Application.OpenURL(targetUrl);
	}

	public override void Close()
	{
	}

	public override void End()
	{
		Close();
	}

	public override void Disable()
	{
	}
}

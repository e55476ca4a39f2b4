using System;using System.Collections;
using UnityEngine;

// Pause button on battle mode
// Tap button to stop battle
public class UIPauseButton : Layout2D, IPopUpListener
{
	ApplicationData myAppData;

	// Pause button object
	UISpriteGroupButton group = null;

	// Menu to on tap pause button
	// Yes/No dialog for and battle
	// Helping to un-taping pause button when battle result
	UIPopUpMenu popup = null;
	UnityEngine.Camera gUICamera;

	// User set on pause button tap
	public Action onPause;

	// User set on pause dialog yes button tap
	public Action onYes;

	// User set on pause dialog no button tap
	public Action onNo;

	bool isGamePaused = true;

	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();

		myAppData = ApplicationDataManager.AppData;

		if(group == null)
		{
			group = GetComponent<UISpriteGroupButton>();
		}
	}

	// Use this for initialization
	void Start()
	{
		// sprite group button init
		if(group != null)
		{
			group.button.scriptWithMethodToInvoke = this;
			group.button.methodToInvoke = "PauseButton";
			group.Hide(true);
		}

		// control object position by new ui camera
		gUICamera = UIController.Instance.UICamera;
		SetPoint(gUICamera);
	}

	// Pause button tap
	void PauseButton()
	{
		myAppData.IsPause = true;
			
		if(onPause != null)
		{
			onPause();
		}
		else
		{
			// Open on pause popup menu
			popup = UIController.Instance.CallPopUp("BattlePause",
													this,
													isBackButton:true,
													no:0,
													isAdd:true);

			// Hide this on pause button if popup menu created
			if(popup != null)
			{
				Hide(true);
			}
		}
	}

	// Pause dialog yes button tap	
	public void TapPopUpNextButton()
	{
		if(onYes != null)
		{
			onYes();
		}
		else
		{
			// Hide popup menu
			popup.Hide(true);

			// Request battle result;
			BattleController.Instance.BattleResult();
		}
	}

	// Pause dialog no button tap
	public void TapPopUpBackButton()
	{
		// Continue game logic
		myAppData.IsPause = false;
		
		if(onNo != null)
		{
			onNo();
		}
		else
		{
			popup.Hide(true);
		}
		
		// Show this pause button again
		Hide(false);
	}
	
	public void TapPopUpCloseButton()
	{
		TapPopUpBackButton();
	}
	
	// Hide button object
	public void Hide(bool isHidden)
	{
		if(group != null)
		{
			group.Hide(isHidden);
		}
	}

	/// <summary>
	/// Raises the application pause event.
	/// Auto Pause of Battle when the application is suspended
	/// </summary>
	void OnApplicationPause()
	{
		if(isGamePaused)
		{
			if(group != null && !group.IsHidden() && myAppData != null)
			{
				if(myAppData.IsBattleMode())
				{
					if(BattleController.Instance != null && BattleController.Instance.IsBattle)
					{
						PauseButton();
					}
				}
				else if(myAppData.IsRaidMode() && RaidManager.IsInstantiated && RaidManager.Instance.NeedResumePause())
				{
					PauseButton();
				}
			}
				
			isGamePaused = false;
		}
		else
		{
			isGamePaused = true;
		}
	}
}

using System.Collections;
using UnityEngine;

// Focus root floor's roof button
public class UIUpperButton : Layout2D
{
	UIButton button = null;
	UnityEngine.Camera gUICamera;

	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();

		// Cache UIButton component
		if(button == null)
		{
			button = GetComponent<UIButton>();
		}
	}

	// Use this for initialization
	void Start()
	{
		if(button != null)
		{
			button.scriptWithMethodToInvoke = this;
			button.methodToInvoke = "TapButton";
		}

		// controll object position by new ui camera
		gUICamera = UIController.Instance.UICamera;
		SetPoint(gUICamera);
	}
	
	// Tap this button on menu, move camera to upper floor
	void TapButton()
	{
		ApplicationData appData = ApplicationDataManager.AppData;
		if(appData.IsBattleMode())
		{
			// not move upper floor on battle mode
			return;
		}
		else if(appData.IsRaidMode())
		{
			return;
		}
		
		StartCoroutine(FocusRoof());
	}
	
	// Update camera's y position with interpolation yVelocity 
	public IEnumerator FocusRoof()
	{
		if(Camera.main != null)
		{
			InfMobileInputManager.Instance.Disable();
			
			float targetY = InputManipulation.MoveCameraHigherY;
			float yVelocity = 0.0f;	
			float smoothTime = 0.025f;
			
			Transform trans = Camera.main.transform;
			if(trans != null)
			{
				// smooth damp camera position
				while(true)
				{
					Vector3 pos = trans.position;
					pos.y = Mathf.SmoothDamp(pos.y, targetY, ref yVelocity, smoothTime);
					trans.position = pos;
					
					if(yVelocity > -0.025f && yVelocity < 0.025f)
					{
						break;
					}
					
					InputManipulation.Instance.IsCameraLower = false;
					
					yield return null;
				}
			}
			
			InfMobileInputManager.Instance.Enable();
		}
		
		yield return null;
	}
	
	// Hide button object
	public void Hide(bool isHidden)
	{
		if(button != null)
		{
			button.Hide(isHidden);
		}
	}
}

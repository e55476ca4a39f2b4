using UnityEngine;

// Mission to do objective menu button
// Tap button to open an information menu if user is lost
public class UIMissionButton : Layout2D
{
	public int mHelpDataId;
	
	UISpriteGroupButton group = null;

	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();
		
		group = GetComponent<UISpriteGroupButton>();
		if(group == null)
		{
			Debug.LogError("Missing UIButton Component!");
		}
	}

	void Start()
	{
		if(group != null)
		{
			group.button.scriptWithMethodToInvoke = this;
			group.button.methodToInvoke = "TapButton";
		}
	}

	// call tap button from menu panel object
	void TapButton()
	{
		UIController.Instance.CallMenu("HelpMenuPanel", mHelpDataId, isAdd:true, isCloseBtn:false, isSePlay:true);
	}
	
	public void Enable()
	{
		if(group != null)
		{
			group.button.controlIsEnabled = true;
		}
	}
	
	public void Disable()
	{
		if(group != null)
		{
			group.button.controlIsEnabled = false;
		}
	}
	
	// Hide button object
	public void Hide(bool isHidden)
	{
		if(group != null)
		{
			group.Hide(isHidden);
		}
	}
}

/*
 * Sets up the social login screen: SNSMenuController.Init calls Setup on whichever of the Twitter
 * and Facebook menus are assigned, and each fills its account label with the no-account text and
 * binds its button to Login by name. Login only writes a debug log, and the controller's Close,
 * End and Reset do nothing.
 */
using UnityEngine;

public class FacebookMenu : MonoBehaviour
{
	public UIButton button;
	public SpriteText accountLabel;

	public void Setup()
	{
		if(this.button != null)
		{
			this.button.scriptWithMethodToInvoke = this;
			this.button.methodToInvoke = "Login";
		}

		if(this.accountLabel != null)
		{
			this.accountLabel.Text = "アカウントなし";
		}
	}

	public void Login()
	{
		Debug.Log("Facebook Login");
	}
}

public class SNSMenuController : UISubController
{
	public TwitterMenu twitterMenu;
	public FacebookMenu facebookMenu;

	public override void Init()
	{
		if(this.twitterMenu != null)
		{
			this.twitterMenu.Setup();
		}

		if(this.facebookMenu != null)
		{
			this.facebookMenu.Setup();
		}
	}

	public override void Close()
	{
	}
	public override void End()
	{
	}
	public override void Reset()
	{
	}
}

public class TwitterMenu : MonoBehaviour
{
	public UIButton button;
	public SpriteText accountLabel;

	public void Setup()
	{
		if(this.button != null)
		{
			this.button.scriptWithMethodToInvoke = this;
			this.button.methodToInvoke = "Login";
		}

		if(this.accountLabel != null)
		{
			this.accountLabel.Text = "アカウントなし";
		}
	}

	public void Login()
	{
		Debug.Log("Twitter Login");
	}
}

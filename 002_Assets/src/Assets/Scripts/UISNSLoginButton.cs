/*
 * Shows a login or logout button for one of two services, chosen by the type passed to
 * InitSetting. InitSetting reads the current session state from the platform plugin, fills the
 * title and info labels with localized text (adding the user name when logged in), picks the icon
 * sprite and shows everything. A tap reads isLogin to decide which way to go: logging out resets
 * the labels at once, while logging in starts the loading indicator and calls the service's login.
 * Awake needs child objects named Icon, TitleLabel, InfoLabel and Button.
 */
using UnityEngine;

public class UISNSLoginButton : MonoBehaviour
{
	/// <summary>
	/// The private constants back both the public constants and the enum, so the int and enum
	/// values match: eTwitter, TWITTER and 0 are the same.
	/// </summary>
	const int TypeTwitter = 0;
	const int TypeFacebook = 1;
	public const int TWITTER = TypeTwitter, FACEBOOK = TypeFacebook;
	public enum SNSType { eTwitter = TypeTwitter, eFacebook = TypeFacebook }

	tk2dSprite frame;
	tk2dSprite icon;
	UIButton button;

	SpriteText titleLabel;
	SpriteText infoLabel;

	bool isLogin;
	int mType;

	Transform myTransform;

	/// <summary>
	/// Each child is looked up by name; if one is missing, Find returns null and the GetComponent
	/// call on it throws.
	/// </summary>
	void Awake()
	{
		myTransform = transform;
		if(frame == null)
		{
			frame = GetComponent<tk2dSprite>();
		}
		if(icon == null)
		{
			icon = myTransform.Find("Icon").GetComponent<tk2dSprite>();
		}
		if(titleLabel == null)
		{
			titleLabel = myTransform.Find("TitleLabel").GetComponent<SpriteText>();
		}
		if(infoLabel == null)
		{
			infoLabel = myTransform.Find("InfoLabel").GetComponent<SpriteText>();
		}
		if(button == null)
		{
			button = myTransform.Find("Button").GetComponent<UIButton>();
		}
	}

	void Start()
	{
		if(button != null)
		{
			// The button calls TapButton by its name as a string, so the method has to keep that
			// name.
			button.scriptWithMethodToInvoke = this;
			button.methodToInvoke = "TapButton";
		}		
	}

	/// <summary>
	/// A type other than 0 or 1 leaves every message and the icon name empty and isLogin false, so
	/// both labels get empty text.
	/// </summary>
	public void InitSetting(int type)
	{
		mType = type;
		
		isLogin = false;
		string loginMessage = string.Empty;
		string logoutMessage = string.Empty;
		string loggedInMessage = string.Empty;
		string iconName = string.Empty;
		
		if(mType == TypeTwitter)
		{
			isLogin = TwitterAndroid.isLoggedIn();
			loginMessage = LanguageLibrary.GetText("LoginTwitter");
			logoutMessage = LanguageLibrary.GetText("TwitterInformation");
			loggedInMessage = LanguageLibrary.GetText("LogoutTwitter");

			string userName = SNSController.Instance.GetUserTwitterName();
			if(string.IsNullOrEmpty(userName) == false)
			{
				// The logged-in title becomes the logout text, a newline, the user name and then
				// the LoggedInMessage text.
				loggedInMessage = loggedInMessage + "\n" + userName + LanguageLibrary.GetText("LoggedInMessage");
			}

			iconName = "twitter";
		}
		else if(mType == TypeFacebook)
		{
			isLogin = FacebookAndroid.isSessionValid();
			loginMessage = LanguageLibrary.GetText("LoginFacebook");
			logoutMessage = LanguageLibrary.GetText("FaceBookInformation");
			loggedInMessage = LanguageLibrary.GetText("LogoutFacebook");

			string userName = SNSController.Instance.GetUserFacebookName();
			if(string.IsNullOrEmpty(userName) == false)
			{
				loggedInMessage = loggedInMessage + "\n" + userName + LanguageLibrary.GetText("LoggedInMessage");
			}
						
			iconName = "facebook";
		}

		if(titleLabel != null && infoLabel != null)
		{
			// When logged in, the title holds the logout prompt and the info label is cleared;
			// otherwise the title holds the login prompt and the info label holds the service
			// information.
			if(isLogin)
			{
				titleLabel.Text = loggedInMessage;
				infoLabel.Text = string.Empty;
			}
			else
			{
				titleLabel.Text = loginMessage;
				infoLabel.Text = logoutMessage;
			}
		}
		
		if(icon != null)
		{
			icon.spriteId = icon.GetSpriteIdByName(iconName);
		}
		
		Hide(false);
	}

	public void Hide(bool isHidden)
	{
		frame.Hide(isHidden);
		icon.Hide(isHidden);
		titleLabel.Hide(isHidden);
		infoLabel.Hide(isHidden);
		button.Hide(isHidden);
	}

	void TapButton()
	{
		InitController.DoNotSuspendForSNS = true;
			
		// isLogin is set only by InitSetting and cleared by LogOut; LogIn does not set it, so
		// InitSetting has to run again before the button shows a login.
		if(isLogin)
		{
			LogOut();
		}
		else
		{
			LogIn();
		}
	}

	void LogIn()
	{
		// Starts the indicator only if it is not already playing; nothing in this class stops it.
		if(UILoadingIndicator.Instance.IsPlaying() == false)
		{
			UILoadingIndicator.Instance.Play();
		}
		
		if(mType == TypeTwitter)
		{
			SNSTwitterController.LoginTwitter();
		}
		else if(mType == TypeFacebook)
		{
			SNSFaceBookController.LoginFacebook();
		}
	}	

	/// <summary>
	/// The labels switch back to the login texts right after the logout call, without waiting for
	/// its result, and isLogin is cleared so the next tap logs in.
	/// </summary>
	void LogOut()
	{
		string loginMessage = string.Empty;
		string logoutMessage = string.Empty;
		
		if(mType == TypeTwitter)
		{
			SNSTwitterController.LogoutTwitter();
			
			loginMessage = LanguageLibrary.GetText("LoginTwitter");
			logoutMessage = LanguageLibrary.GetText("TwitterInformation");
		}
		else if(mType == TypeFacebook)
		{
			SNSFaceBookController.LogoutFacebook();
			
			loginMessage = LanguageLibrary.GetText("LoginFacebook");
			logoutMessage = LanguageLibrary.GetText("FaceBookInformation");
		}
		
		titleLabel.Text = loginMessage;
		infoLabel.Text = logoutMessage;
		
		isLogin = false;
	}
}

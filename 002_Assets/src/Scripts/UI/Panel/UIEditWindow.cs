/*
 * Shows an edit dialog with a title, a message, an optional icon and a text field, and passes the
 * field's text to a registered callback when its button is tapped. Awake finds the child widgets
 * under "Base", Start routes the button to TapButton, and Setup fills the content. Callers
 * register the callback through SetGetTextDelegate before the button is pressed.
 */
using UnityEngine;

public class UIEditWindow : MonoBehaviour
{
	public delegate void GetTextDelegate(string text);

	private UISpriteGroupButton group;

	private SpriteText titleLabel;

	private SpriteText messageLabel;

	private tk2dSprite icon;

	private UITextField textField;

	private Transform myTransform;

	/// <summary>
	/// Stays null until SetGetTextDelegate is called, and while it is null, taps on the button do
	/// nothing.
	/// </summary>
	protected GetTextDelegate getTextDelegate;

	public void SetGetTextDelegate(GetTextDelegate del)
	{
		getTextDelegate = del;
	}

	private void Awake()
	{
		myTransform = base.transform;
		// Each lookup runs only when the reference is still null, so a reference that is already
		// set is kept.
		if (group == null)
		{
			group = myTransform.Find("Base/Button").GetComponent<UISpriteGroupButton>();
		}
		if (titleLabel == null)
		{
			titleLabel = myTransform.Find("Base/TitleText").GetComponent<SpriteText>();
		}
		if (messageLabel == null)
		{
			messageLabel = myTransform.Find("Base/MessageText").GetComponent<SpriteText>();
		}
		if (icon == null)
		{
			icon = myTransform.Find("Base/Icon").GetComponent<tk2dSprite>();
		}
		if (textField == null)
		{
			textField = myTransform.Find("Base/TextField").GetComponent<UITextField>();
		}
	}

	private void Start()
	{
		if (group != null)
		{
			group.button.scriptWithMethodToInvoke = this;
			// The button invokes the method by name, so renaming TapButton would silently stop the
			// callback.
			group.button.methodToInvoke = "TapButton";
		}
	}

	public void Setup(string key, string initText, int maxLength)
	{
		string message = string.Empty;
		string title = string.Empty;
		PopUpData data = PopUpLibrary.GetData(key);
		if (data != null)
		{
			title = LanguageLibrary.GetText(data.Title);
			message = LanguageLibrary.GetText(data.Text);
			if (icon != null)
			{
				icon.spriteId = icon.GetSpriteIdByName(data.Icon);
				icon.Hide(false);
			}
		}
		else
		{
			if (icon != null)
			{
				icon.Hide(true);
			}
			message = key;
		}
		// An empty title or message leaves the label's existing text unchanged.
		if (titleLabel != null && !string.IsNullOrEmpty(title))
		{
			titleLabel.Text = title;
		}
		if (messageLabel != null && !string.IsNullOrEmpty(message))
		{
			messageLabel.Text = message;
		}
		if (textField != null)
		{
			textField.Text = initText;
			textField.maxLength = maxLength;
			// Turns off the custom keyboard for this field.
			textField.customKeyboard = false;
		}
	}

	public void DestroyObject()
	{
		Object.Destroy(base.gameObject);
	}

	private void TapButton()
	{
		if (textField != null && getTextDelegate != null)
		{
			getTextDelegate(textField.Text);
		}
	}

	public void Hide(bool isHidden)
	{
		// SetActiveRecursively applies the active state to every child as well.
		base.gameObject.SetActiveRecursively(!isHidden);
	}
}

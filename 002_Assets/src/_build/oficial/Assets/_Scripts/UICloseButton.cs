/*
 * Closes the current menu when its sprite-group button is tapped, playing a sound and completing
 * the t_BackMain tutorial step if that step is current. Awake wires the button to TapButton. The
 * SetupButton overload can redirect the button to another script's method, and Pressed triggers
 * whichever method is wired as if the button were tapped.
 */
using UnityEngine;

public class UICloseButton : Layout2D
{
	public AudioClip clip;
	private UISpriteGroupButton group = null;

	protected override void Awake()
	{
		base.Awake();
		this.group = GetComponent<UISpriteGroupButton>();
		SetupButton();
	}

	/**
	 * ƒ{ƒ^ƒ“ƒNƒŠƒbƒN
	 */
	private void TapButton()
	{
		// The step is marked finished only when it is the current help and not already finished.
		if( TutorialManager.Instance.IsCurrentHelp("t_BackMain") && !TutorialManager.IsFinish("t_BackMain") ) {
			TutorialManager.Finish("t_BackMain");
		}
		BriterenSoundManager.playSe(this.clip, 1f, 1f, false, 1);
		UIController.Instance.CloseMenu();
	}

	public void Pressed()
	{
		if( this.group != null ) {
			// Calls whatever method the button is currently wired to, through Invoke with zero
			// delay.
			this.group.button.scriptWithMethodToInvoke.Invoke(this.group.button.methodToInvoke, 0f);
		}
	}

	public void SetupButton()
	{
		if( this.group != null ) {
			this.group.button.scriptWithMethodToInvoke = this;
			this.group.button.methodToInvoke = "TapButton";
		}
	}

	public void SetupButton(MonoBehaviour script, string method)
	{
		if( this.group != null ) {
			this.group.button.scriptWithMethodToInvoke = script;
			this.group.button.methodToInvoke = method;
		}
	}

	public bool IsHidden()
	{
		if( this.group != null ) {
			return this.group.IsHidden();
		}
		// With no sprite group, the button counts as hidden.
		return true;
	}

	public void Hide(bool isHidden)
	{
		if( this.group != null ) {
			this.group.Hide(isHidden);
		}
	}

	public void Disabled()
	{
		if( this.group != null ) {
			this.group.button.controlIsEnabled = false;
		}
	}

	public void Enabled()
	{
		if( this.group != null ) {
			this.group.button.controlIsEnabled = true;
		}
	}
}

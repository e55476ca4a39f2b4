/*
 * Toggles the game between a low and a high speed each time its sprite-group button is tapped, and
 * swaps the icon between two sprites to show the current state. Start hooks the button to
 * TapButton, hides the group, sets the low-speed sprite, and positions and scales the control
 * against the UI camera. Each state change re-runs the group's Init so it picks up the new icon.
 */
using UnityEngine;

public class UIGameSpeedButton : Layout2D
{
	public float high = 2f;
	public float low = 1f;
	private UISpriteGroupButton group = null;
	private tk2dSprite mIcon = null;
	private Camera gUICamera = null;
	private bool isToggle = false;

	protected override void Awake()
	{
		base.Awake();
		if( this.group == null ) {
			this.group = GetComponent<UISpriteGroupButton>();
		}
		this.mIcon = myTransform.Find("Icon").GetComponent<tk2dSprite>();
	}

	private void Start()
	{
		if( this.group != null ) {
			this.group.button.scriptWithMethodToInvoke = this;
			this.group.button.methodToInvoke = "TapButton";
			this.group.Hide(true);
		}
		if( this.mIcon != null ) {
			this.mIcon.spriteId = this.mIcon.GetSpriteIdByName("gameSpeedButton1");
		}
		if( this.group != null ) {
			this.group.Init();
		}
		this.gUICamera = UIController.Instance.UICamera;
		SetPoint(this.gUICamera);
		SetScale();
	}

	private void TapButton()
	{
		if( ApplicationDataManager.AppData.IsPause ) {
			return;
		}
		// Taps are ignored while paused. Otherwise the toggle flips; for example, false to true
		// sets GameSpeed to high (2 by default), and in raid mode Time.timeScale gets the same
		// value.
		this.isToggle = !this.isToggle;
		if( this.isToggle ) {
			CrazyTower.GameSpeed = this.high;
			// レイドの場合は timeScale で制御する
			if( ApplicationDataManager.AppData.IsRaidMode() ) {
				Time.timeScale = this.high;
			}
			if( this.mIcon != null ) {
				this.mIcon.spriteId = this.mIcon.GetSpriteIdByName("gameSpeedButton2");
			}
		} else {
			CrazyTower.GameSpeed = this.low;
			// レイドの場合は timeScale で制御する
			if( ApplicationDataManager.AppData.IsRaidMode() ) {
				Time.timeScale = this.low;
			}
			if( this.mIcon != null ) {
				this.mIcon.spriteId = this.mIcon.GetSpriteIdByName("gameSpeedButton1");
			}
		}
		if( this.group != null ) {
			this.group.Init();
		}
	}

	public void Hide(bool isHidden)
	{
		this.group.Hide(isHidden);
	}

	/// <summary>
	/// Forces the low-speed value, toggle state and icon whatever the current toggle or pause
	/// state.
	/// </summary>
	public void Reset()
	{
		CrazyTower.GameSpeed = this.low;
		this.isToggle = false;
		if( this.mIcon != null ) {
			this.mIcon.spriteId = this.mIcon.GetSpriteIdByName("gameSpeedButton1");
		}
		if( this.group != null ) {
			this.group.Init();
		}
	}

}

/*
 * Drives a button whose child indicator label shows the elevator's movement direction; a tap plays
 * a sound and focuses the elevator. Awake wires the button to TapButton and caches the Icon and
 * Indicator children. Update redraws the label only when the direction changes, and Hide toggles
 * the button and icon together.
 */
using UnityEngine;

public class UIEntranceButton : MonoBehaviour
{
	public AudioClip seButton;

	private UIButton button = null;
	private tk2dSprite icon = null;
	private SpriteText indicator = null;
	public Color indicatorColor = new Color32(230, 230, 180, 255);
	private int preDirection = -1;

	void Awake()
	{
		if( this.button == null ) {
			this.button = GetComponent<UIButton>();
			this.button.scriptWithMethodToInvoke = this;
			this.button.methodToInvoke = "TapButton";
		}
		if( this.icon == null ) {
			this.icon = transform.Find("Icon").GetComponent<tk2dSprite>();
		}
		if( this.indicator == null ) {
			this.indicator = transform.Find("Indicator").GetComponent<SpriteText>();
			this.indicator.color = this.indicatorColor;
		}
		// -1 matches no direction, so the first Update always writes the label.
		this.preDirection = -1;
	}

	void Update()
	{
		if( ElevatorController.Instance != null ) {
			int direction = ElevatorController.Instance.MoveDirection;
			if( direction != this.preDirection ) {
				string mark = string.Empty;
				// Directions 0 to 3 map to fixed marks; any other value leaves the label as an
				// empty string.
				switch( direction ) {
				case 0:
					mark = "OK";
					break;
				case 1:
					mark = "▲";
					break;
				case 2:
					mark = "▼";
					break;
				case 3:
					mark = "ー";
					break;
				}
				this.indicator.Text = mark;
				this.preDirection = direction;
			}
		}

	}

	protected void TapButton()
	{
		// Taps do nothing in game mode 1 or while a menu is open.
		if( ApplicationDataManager.AppData.GameMode == 1 ) {
			return;
		}
		if( !UIController.IsOpenMenu ) {
			// SE鳴動
			BriterenSoundManager.playSe(this.seButton, 1f, 1f, false, 1);
			if( ElevatorController.Instance != null ) {
				ElevatorController.Instance.Focus();
			}
		}
	}

	public void Hide(bool isHidden)
	{
		this.button.Hide(isHidden);
		this.icon.Hide(isHidden);
	}
}

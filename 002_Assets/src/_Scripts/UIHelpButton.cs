/*
 * Positions a help button against the UI camera and, while its sprite group is visible, flashes
 * its icon between two exclamation sprites. SetupButton lets the owner choose which method a tap
 * calls, and Hide shows or hides the whole group.
 */
using UnityEngine;

public class UIHelpButton : Layout2D
{
	public tk2dSprite icon = null;
    private UISpriteGroupButton group = null;
	private float mDeltaTime = 0f;
	private int mIndex = 0;
	private int[] mSpriteId = new int[2];

	protected override void Awake()
	{
		base.Awake();

        group = GetComponent<UISpriteGroupButton>();
    }

	void Start()
	{
		SetPoint(UIController.Instance.UICamera);
		SetScale();
		this.mIndex = 0;
		if( this.icon != null ) {
			this.mSpriteId[0] = this.icon.GetSpriteIdByName("exclamation1");
			this.mSpriteId[1] = this.icon.GetSpriteIdByName("exclamation2");
		}
	}

	void Update()
	{
		if( this.group != null && this.icon != null && !group.IsHidden() ) {
			this.mDeltaTime += Time.deltaTime;
			// Time adds up only while the button is visible. Once it passes 0.5 s the sprite swaps
			// and the timer resets, so the icon alternates about twice a second.
			if( this.mDeltaTime > 0.5f ) {
				this.mIndex = (this.mIndex == 0) ? 1 : 0;
				this.icon.spriteId = this.mSpriteId[this.mIndex];
				this.mDeltaTime = 0f;
			}
		}
	}

	public void SetupButton(MonoBehaviour script, string method)
	{
		if( this.group != null ) {
			this.group.button.scriptWithMethodToInvoke = script;
			this.group.button.methodToInvoke = method;
		}
	}

	public void Hide(bool isHidden)
	{
		if( this.group != null ) {
			this.group.Hide(isHidden);
		}
	}
}

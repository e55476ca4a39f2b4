/*
 * Header bar for a friend's view, showing their name, coin count and jewel count. Awake finds
 * these labels and the friend-list button by fixed child paths and routes the button to this
 * object's SwitchFriendList by default. SetupFriendListButton can reroute it to another script,
 * and SwitchFriendListButton enables or disables it.
 */
using UnityEngine;

public class UIFriendMenuBar : Layout2D
{
	private SpriteText mCoinValue;
	private SpriteText mJewelValue;
	private SpriteText mFriendName;
	private UISpriteGroupButton mFriendListButton;

	protected override void Awake()
	{
		base.Awake();
		
		Init();
	}
	
	private void Init()
	{
		// Each path must exist under myTransform; a missing child makes GetComponent throw. The
		// null checks later only cover a child that lacks the component.
		mCoinValue = myTransform.Find("CoinIcon/CoinValueText").GetComponent<SpriteText>();
		mJewelValue = myTransform.Find("JewelIcon/JewelValueText").GetComponent<SpriteText>();
		mFriendName = myTransform.Find("FriendName/text").GetComponent<SpriteText>();
		
		mFriendListButton = myTransform.Find("FriendListButton").GetComponent<UISpriteGroupButton>();
		if (mFriendListButton != null) {
			// The default target is this object, and SetupFriendListButton can override it.
			mFriendListButton.button.scriptWithMethodToInvoke = this;
			mFriendListButton.button.methodToInvoke = "SwitchFriendList";
		}
	}
	
	public void SetupFriendInfo(string name, int coin, int jewel)
	{
		if (mFriendName != null) {
			mFriendName.Text = name;
		}
		if (mCoinValue != null) {
			// "#,0" groups thousands with no decimals, so 1234567 becomes "1,234,567" under a
			// culture that uses commas.
			mCoinValue.Text = string.Format("{0:#,0}", coin);
		}
		if (mJewelValue != null) {
			mJewelValue.Text = string.Format("{0:#,0}", jewel);
		}
	}
	
	public void SetupFriendListButton(MonoBehaviour src, string method)
	{
		if (mFriendListButton != null) {
			mFriendListButton.button.scriptWithMethodToInvoke = src;
			mFriendListButton.button.methodToInvoke = method;
		}
	}
	
	public void SwitchFriendListButton(bool isFlag)
	{
		if (mFriendListButton != null) {
			// Disabling the button only stops it responding; its target and method are kept.
			mFriendListButton.button.controlIsEnabled = isFlag;
		}
	}
}

/*
 * Groups an arm icon, bar, label frame and value text so Hide switches all four together; they
 * start hidden from Start.
 */
using UnityEngine;

public class UIRaidItemCost : MonoBehaviour {
	public tk2dSprite armIcon;
	public tk2dSlicedSprite bar;
	public tk2dSprite labelFrame;
	public SpriteText skillValue;

	private void Awake() {
	}
	
	private void Start() {
		Hide(true);
	}

	public void Hide(bool isHidden) {
		armIcon.Hide(isHidden);
		bar.Hide(isHidden);
		labelFrame.Hide(isHidden);
		skillValue.Hide(isHidden);
	}
}

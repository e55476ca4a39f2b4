/*
 * Shared purchase row that either shows one upgrade's icon, price and name or hides them all
 * behind a "max" label. Callers wire the button with SetupButton, then call Setup, which relies on
 * Hide to toggle every optional part together.
 */
using UnityEngine;

public class UIEntransMenu : MonoBehaviour {
	public string itemNameKey = string.Empty;
	public UIButton buyButton;
	public SpriteText itemNameLabel;
	public tk2dSprite itemIcon;
	public SpriteText priceLabel;
	public tk2dSprite jewelIcon;
	public SpriteText maxLabel;
	public string maxKey = string.Empty;
	public SpriteText nextLabel;
	public tk2dSprite[] miscs;
	
	public void Setup(int price, string spriteName, bool isHidden = false)
	{
		// The hidden path returns before touching the icon or labels, so an empty spriteName or a
		// zero price is never displayed.
		if (isHidden) {
			Hide(isHidden);
			return;
		}
		
		Hide(isHidden);
		
		if (itemIcon != null) {
			itemIcon.spriteId = itemIcon.GetSpriteIdByName(spriteName);
		}
		
		if (priceLabel != null) {
			priceLabel.Text = price.ToString();
		}
		
		// Unlike the other parts, itemNameLabel is not null-checked, so it must be assigned.
		itemNameLabel.Text = LanguageLibrary.GetText(itemNameKey);
		
		return;
	}
	
	public void SetupButton(MonoBehaviour src, string method)
	{
		if (buyButton != null) {
			buyButton.scriptWithMethodToInvoke = src;
			buyButton.methodToInvoke = method;
		}
	}
	
	public void Hide(bool isHidden)
	{
		if (buyButton != null) buyButton.Hide(isHidden);
		if (itemIcon != null) itemIcon.Hide(isHidden);
		if (nextLabel != null) nextLabel.Hide(isHidden);
		if (priceLabel != null) priceLabel.Hide(isHidden);
		if (jewelIcon != null) jewelIcon.Hide(isHidden);
		// maxLabel works the opposite way to the other parts: it is shown with its localized text
		// only when everything else is hidden.
		if (maxLabel != null) {
			if (isHidden) {
				maxLabel.Text = LanguageLibrary.GetText(maxKey);
				maxLabel.Hide(false);
			} else {
				maxLabel.Hide(true);
			}
		}
		
		if (miscs != null) {
			foreach (tk2dSprite misc in miscs) {
				if (misc != null) misc.Hide(isHidden);
			}
		}
	}
}

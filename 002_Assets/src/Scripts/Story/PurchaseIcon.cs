/*
 * Shows a purchasable item's icon inside a frame once Setup has supplied a sprite name, and
 * destroys its own game object when disabled unless IsDestroy was turned off.
 */
using UnityEngine;
using GameTables;

public class PurchaseIcon : MonoBehaviour
{
	public tk2dSprite frame;
	public tk2dSprite itemIcon;
	
	private bool isSetup = false;
	private string goodsImgName = string.Empty;
    /// <summary>
    /// Defaults to true, so disabling the icon destroys it unless a caller clears this through
    /// IsDestroy first.
    /// </summary>
    private bool isDestroy = true;

    public bool IsDestroy
    {
        set { isDestroy = value; }
    }

    public void Setup(string _goodsImgName, bool _isCrazyMenu)
    {
        if (!string.IsNullOrEmpty(_goodsImgName))
        {
            goodsImgName = _goodsImgName;
            isSetup = true;
        }
    }

    public void Display()
    {
		if(isSetup)
		{
			if(frame != null)
			{
				frame.Hide(false);
			}
	
			if(goodsImgName !=  string.Empty && itemIcon != null)
			{
				// ã¤ã¡ã¼ã¸å¤æ´
				itemIcon.spriteId = itemIcon.GetSpriteIdByName( goodsImgName );
				itemIcon.Hide(false);
			}
		}
    }

    private void OnDisable()
    {
        // å¨åãã¨ãããªãå ´åãããçæ°åã®å½±é¿ã§OnDisableãé£ãã§æ»ããã¨ãããã°ãã¨ããµã¤ãªã³ã¹ã¿ã³ã¹ãæ®ãããã
        if (isDestroy)
        {
            Destroy(gameObject);
        }
    }
}

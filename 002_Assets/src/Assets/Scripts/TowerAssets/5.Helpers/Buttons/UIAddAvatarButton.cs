/*
 * Drives a price button made of a frame, a label, a price text, a jewel icon and an optional
 * SnsIcon. Awake caches these children along with their starting positions and the frame sprite.
 * InitSetting then wires the click target and applies either a special layout or the cached
 * defaults. Enable and Disable grey the visuals and toggle the inner button. Awake must run before
 * InitSetting, because InitSetting restores what Awake recorded.
 */
using UnityEngine;

public class UIAddAvatarButton : MonoBehaviour {

    public string labelKey = string.Empty;
    public int mPrice = 0;
    /// <summary>
    /// The default* positions and defaultSpriteId are captured once in Awake, so a non-special
    /// InitSetting can undo an earlier special layout.
    /// </summary>
    private Vector3 defaultPosition = new Vector3(0.0f,0.0f,0.0f);
    private Vector3 jewelIconPos = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 snsIconPos = new Vector3(0.0f, 0.0f, 0.0f);
    private Vector3 pricePos = new Vector3(0.0f, 0.0f, 0.0f);

    private tk2dSprite frame = null;
    private tk2dSprite snsIcon = null;
    private tk2dSprite jewelIcon = null;
    private SpriteText price = null;
    private SpriteText label = null;
    private UIButton button = null;
    private UISpriteGroupButton mSpriteGroup = null;
    private Transform myTransform = null;
    private int defaultSpriteId = 0;

    /// <summary>
    /// Read-only view of the inspector value mPrice.
    /// </summary>
    public int Price
    {
        get{ return mPrice; }
    }

    void Awake () 
    {
        myTransform = transform;
        defaultPosition = myTransform.localPosition;

        if (frame == null)
        {
            frame = this.GetComponent<tk2dSprite>();
            defaultSpriteId = frame.spriteId;
        }
        if (snsIcon == null)
        {
            // SnsIcon is optional and every use checks for null. JewelIcon, Price, Label and
            // Button must exist.
            Transform snsIconTransform = myTransform.Find("SnsIcon");
            if (snsIconTransform != null)
            {
                snsIcon = snsIconTransform.GetComponent<tk2dSprite>();
                snsIconPos = snsIconTransform.localPosition;
            }
        }
        if (jewelIcon == null)
        {
            jewelIcon = myTransform.Find("JewelIcon").GetComponent<tk2dSprite>();
            jewelIconPos = jewelIcon.transform.localPosition;
        }
        if (price == null)
        {
            price = myTransform.Find("Price").GetComponent<SpriteText>();
            pricePos = price.transform.localPosition;
        }
        if (label == null)
        {
            label = myTransform.Find("Label").GetComponent<SpriteText>();
        }
        if (button == null)
        {
            button = myTransform.Find("Button").GetComponent<UIButton>();
        }
        if (mSpriteGroup == null)
        {
            mSpriteGroup = this.GetComponent<UISpriteGroupButton>();
        }
    }

    /// <summary>
    /// Sets the localized label and the price, and points the inner button at the named method on
    /// script. It then lays the button out, resizes its hit area to the frame, and leaves it
    /// enabled.
    /// </summary>
    public void InitSetting(MonoBehaviour script, string method, bool isSpecialProm)
    {
        label.Text = LanguageLibrary.GetText(labelKey);
        price.Text = mPrice.ToString();
        button.scriptWithMethodToInvoke = script;
        button.methodToInvoke = method;
        mSpriteGroup.Init();

        if (isSpecialProm)
        {
            // The special layout swaps the frame to "kubomi1", sets the price and jewel icon y to
            // 0, and lowers the SnsIcon by 0.1.
            frame.spriteId = frame.GetSpriteIdByName("kubomi1");
            price.transform.localPosition = new Vector3(pricePos.x,0.0f,pricePos.z);
            jewelIcon.transform.localPosition = new Vector3(jewelIconPos.x,0.0f,jewelIconPos.z);
            if(snsIcon != null){
                snsIcon.transform.localPosition = new Vector3(snsIconPos.x, snsIconPos.y - 0.1f, snsIconPos.z);
            }

            // The whole button moves up depending on method: "CreateNPC" returns to default,
            // "DoFacebook" goes 0.1 higher and "DoTwitter" 0.28 higher. Any other name keeps the
            // current position.
            switch (method)
            {
                case "CreateNPC":
                    myTransform.localPosition = defaultPosition;
                    break;
                case "DoFacebook":
                    myTransform.localPosition = new Vector3(defaultPosition.x,defaultPosition.y + 0.1f,defaultPosition.z);
                    break;
                case "DoTwitter":
                    myTransform.localPosition = new Vector3(defaultPosition.x,defaultPosition.y + 0.28f,defaultPosition.z);
                    break;
                default:
                    break;
            }
        }
        else
        {
            frame.spriteId = defaultSpriteId;
            price.transform.localPosition = pricePos;
            jewelIcon.transform.localPosition = jewelIconPos;
            if(snsIcon != null){
                snsIcon.transform.localPosition = snsIconPos;
            }
            myTransform.localPosition = defaultPosition;
        }
        float mWidth   = 0.0f;
        float mHeight  = 0.0f;
        // The mesh size is read after the sprite swap, so the button's hit area matches the frame
        // currently shown.
        frame.GetMeshSize(ref mWidth, ref mHeight);
        button.Setup(mWidth, mHeight);

        Enable();
    }
	
    /// <summary>
    /// The jewel icon is not included here, so it stays visible whatever isHidden is.
    /// </summary>
    public void Hide(bool isHidden)
    {
        frame.Hide(isHidden);
        price.Hide(isHidden);
        label.Hide(isHidden);
        button.Hide(isHidden);
        if(snsIcon != null){
            snsIcon.Hide(isHidden);
        }
    }

    /// <summary>
    /// Visuals turn grey and the inner button is hidden, so taps stop. The jewel icon keeps its
    /// colour.
    /// </summary>
    public void Disable()
    {
        frame.color = Color.gray;
        price.Color = Color.gray;
        label.Color = Color.gray;
        if(snsIcon != null){
            snsIcon.color = Color.gray;
        }
        button.Hide(true);
    }

    public void Enable()
    {
        frame.color = Color.white;
        price.Color = Color.white;
        label.Color = Color.white;
        if(snsIcon != null){
            snsIcon.color = Color.white;
        }
        button.Hide(false);
    }

}//UIAddAvatarButtonクラス終了

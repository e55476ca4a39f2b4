/*
 * Shows one building option with its localized name and a current/maximum count for its industry
 * type, and passes taps back to the parent that set it up. Awake caches the button and the three
 * labels under Frame, and Start points the button at TapButton. InitSetting must run before a tap
 * can reach a parent. Enable and Disable switch the sprite group, a half-transparent black overlay
 * and the button's input together.
 */
using UnityEngine;

public class UIBuildButton : MonoBehaviour
{
	private UISpriteGroupButton group = null;
	private UIButton button = null;
	private SpriteText itemLabel = null;
	private SpriteText numLabel = null;
	private SpriteText maxLabel = null;
	public int mIndustryType = -1;
	public string itemKey = string.Empty;
	private Transform myTransform = null;
	private MonoBehaviour mParent = null;
	private int count = 0;

	public int IndustryType { get { return this.mIndustryType; } }

	public int BuildCount { get { return this.count; } }

	private void Awake()
	{
		this.myTransform = transform;
		if( this.group == null ) {
			this.group = GetComponent<UISpriteGroupButton>();
		}
		if( this.button == null ) {
			this.button = this.myTransform.Find("Button").GetComponent<UIButton>();
		}
		if( this.itemLabel == null ) {
			this.itemLabel = this.myTransform.Find("Frame/ItemLabel").GetComponent<SpriteText>();
		}
		if( this.numLabel == null ) {
			this.numLabel = this.myTransform.Find("Frame/NumLabel").GetComponent<SpriteText>();
		}
		if( this.maxLabel == null ) {
			this.maxLabel = this.myTransform.Find("Frame/MaxLabel").GetComponent<SpriteText>();
		}
	}

	private void Start()
	{
		this.button.scriptWithMethodToInvoke = this;
		this.button.methodToInvoke = "TapButton";
	}

	public void InitSetting(MonoBehaviour script)
	{
		this.mParent = script;

		this.itemLabel.Text = LanguageLibrary.GetText(this.itemKey);

		// With industry type -1 only the name is set. The count and max labels keep their old
		// text, and BuildCount keeps its previous value.
		if( this.mIndustryType != -1 ) {
			int max = 0;
			// The maximum comes from the event variant when a floor named event01 exists.
			if( FloorManager.Instance.IsFloorExists("event01") ) {
				max = ShopLibrary.GetFloorTypeMax(this.mIndustryType, true);
			} else {
				max = ShopLibrary.GetFloorTypeMax(this.mIndustryType, false);
			}
			this.count = FloorManager.FloorIndustryCount(this.mIndustryType);
			// For example, 3 built of a maximum of 5 shows "3" and "/5".
			this.numLabel.Text = string.Format("{0:D}", this.count);
			this.maxLabel.Text = string.Format("/{0:D}", max);
		}
	}

	public void TapButton()
	{
		if( this.mParent != null ) {
			// The parent needs a coroutine named Decide that takes the industry type; with no
			// parent, the tap does nothing.
			this.mParent.StartCoroutine("Decide", this.mIndustryType);
		}
	}

	public void Enable()
	{
		this.group.enabled = true;
		this.button.Color = new Color(0, 0, 0, 0);
		this.button.controlIsEnabled = true;
	}

	public void Disable()
	{
		this.group.enabled = false;
		this.button.Color = new Color(0, 0, 0, 0.5f);
		this.button.controlIsEnabled = false;
	}
}

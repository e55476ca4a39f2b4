/*
 * Shows a timed quick-build offer that spends jewels on a floor's building. Setup stores the floor
 * and the script to notify, then shows the button for dispTime seconds. Update counts down,
 * refreshes the jewel price each frame, and hides the button when time runs out or the price drops
 * to zero. A tap checks the jewels and either invokes QuickBuilding on the stored script or opens
 * the insufficient-jewel popup, whose Next and Back taps come back to this component.
 */
using UnityEngine;

public class UIQuickBuildButton : MonoBehaviour
{
	public tk2dSprite jewelIcon;
	public SpriteText jewelNum;
	public SpriteText fixedText;

	public float dispTime = 5.0f;
	
	private UIButton uiButton;
	private float time;
	private FloorData floorData;
	private UIPopUpMenu uiPopUpMenu;
	private bool isHidden = true;

	private MonoBehaviour parentScript;
	
	void Awake()
	{
		uiButton = GetComponent<UIButton>();
		if(uiButton != null)
		{
			uiButton.scriptWithMethodToInvoke = this;
			uiButton.methodToInvoke = "Quick";
		}
		else {
			Debug.LogError("Missing Component UIButton");
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		Hide(true);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// time is positive only after Hide(false), and Hide(true) zeroes it, so a hidden button
		// skips this block. With dispTime 5 the button hides on the first frame after about five
		// seconds.
		if(time > 0.0f)
		{
		    time -= Time.deltaTime;
			if(time < 0)
			{
				Hide(true);
			}
			
			// 次の建築にかかる価格を表示
			int jewelCost = 0;
			if(floorData != null)
			{
				jewelCost = floorData.CalcQuickBuildJewel();
				if(jewelCost <= 0)
				{
					Hide(true);
				}
			}
			if(!IsHidden())
			{
				// 0円なのに、表示したら初めて「無料で建築」と表示されてしまうのを避ける。
				jewelNum.Text = jewelCost.ToString();
			}
		}
	}
	
	
	public void Setup(FloorData fd, MonoBehaviour script)
	{
		floorData = fd;
		parentScript = script;
		
		Hide(false);
	}

	
	public void Hide(bool flag)
	{
		uiButton.Hide(flag);
		jewelIcon.Hide(flag);
		jewelNum.Hide(flag);
		fixedText.Hide(flag);
		
		isHidden = flag;
		
		if(flag)
		{
			time = 0;
		}
		else
		{
			// 指定された時間だけカウント開始
			time = dispTime;
		}
	}
	public bool IsHidden()
	{
		return isHidden;
	}
	
	private void Quick()
	{
		// A tap with no floor set does nothing; otherwise the button is hidden whether or not the
		// purchase goes through.
		if(floorData != null)
		{
			ApplicationData myAppData = ApplicationDataManager.AppData;
			int jewelCost = floorData.CalcQuickBuildJewel();
			
			// お金をチェック
			if(myAppData.IsSubJewel(jewelCost))
			{
				if(parentScript != null)
				{
					// 即完成処理を開始
					parentScript.Invoke("QuickBuilding", 0);
				}
			}
			else
			{
				// Passing this makes the popup report its Next and Back taps to the handlers
				// below, which use the uiPopUpMenu stored here.
				uiPopUpMenu = UIController.InsufficientJewel(0, this);
			}
			Hide(true);
		}
	}
	
	// JEWELが足りないポップアップMenu
	public void TapPopUpNextButton()
	{
	    uiPopUpMenu.Hide(true);
		UIController.Instance.CallMenu("JewelMenuPanel", 0, false, false, true, null);
	}
	
	public void TapPopUpBackButton()
	{
		uiPopUpMenu.Hide(true);
	}
}

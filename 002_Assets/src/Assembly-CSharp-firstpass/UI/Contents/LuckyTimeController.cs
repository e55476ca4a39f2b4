/*
 * Singleton that owns the lucky-time button and counts down the lucky time stored in
 * ApplicationData while it is playing. CreateInstance builds it on a new GameObject, Awake loads
 * the button prefab, and Update enables the button only when slots can be played and ticks the
 * timer unless paused. Play and Stop switch the UI style and notify the database helper. When the
 * time falls below zero, the button plays its closing effect and Stop runs.
 */
using UnityEngine;

public class LuckyTimeController : MonoBehaviour
{
	private static LuckyTimeController self = null;

	public static LuckyTimeController Instance {
		get {return self;}
	}

	private UILuckyTimeButton button;

	private ApplicationData myAppData;

	/// <summary>
	/// ボタン生成
	/// </summary>
	public static LuckyTimeController CreateInstance() {
		// Only the first call creates the object; OnDestroy clears self, so a later call builds a
		// new one.
		if(self == null) {
			GameObject obj = new GameObject("LuckyTimeController");
			self = obj.AddComponent<LuckyTimeController>();
		}
		
		return self;
	}

	private void Awake ()
	{
		if( button == null )
		{
			//ボタンをインスタンス化
			GameObject copy = Instantiate( Resources.Load("UIRes/LuckyTimeButton") )as GameObject;
			if( copy != null ){
				copy.transform.parent = transform;
				copy.transform.localPosition = new Vector3(0.0f,0.0f,10.0f);
				
				//ロード
				button = copy.GetComponent<UILuckyTimeButton>();
			}
		}
	}

	private void OnDestroy()
	{
		self = null;
	}

	private void Start ()
	{
		if (myAppData == null) {
			myAppData = ApplicationDataManager.AppData;
		}
	}

	private bool isPlay = false;
	public bool IsPlay {
		get {return isPlay;}
	}

	private bool isPause = false;

	// Update is called once per frame
	private void Update ()
	{
		if( button != null )
		{
			// The enabled state follows IsPlaySlot only while lucky time is not running.
			if( !isPlay ){
				if( !myAppData.IsPlaySlot )
					button.Disable();
				else
					button.Enable();
			}

			if( !isPause )
				UpdateTime();
		}
	}

	private float preTime = 0.0f;
	public void UpdateTime()
	{
		if( isPlay && !myAppData.IsPause )
		{
			myAppData.LuckyTime -= Time.deltaTime;
			if( myAppData.LuckyTime < 0.0f ){
				// Once the time is below zero, the button plays its closing production and Stop
				// resets the time to 0.
				button.StartCoroutine( button.Production(false) );
				Stop();
			}
		}
		
		// The button is refreshed only when the value changes and gets hundredths, so 12.345 s is
		// sent as 1234.
		if( preTime != myAppData.LuckyTime )
		{
			button.UpdateTime( (int)(myAppData.LuckyTime * 100) );
			preTime = myAppData.LuckyTime;
		}
	}

	public void AddTime(float value)
	{
		// Zero or negative amounts are ignored; a hidden button reappears with its opening
		// production only in normal mode.
		if( value <= 0.0f )
			return;

		myAppData.LuckyTime += value;
		if(button.IsHidden && myAppData.IsNormalMode()) {
			button.Hide(false);
			button.StartCoroutine( button.Production(true) );
		}
	}

	/// <summary>
	/// ラッキータイム開始処理
	/// </summary>
	public bool Play()
	{
		isPlay = true;
		if(!TutorialManager.IsFinish("t_LuckyTime2"))
		{
			TutorialManager.Finish("t_LuckyTime1");
			myAppData.IsPause = true;
			TutorialManager.Instance.StartTutorial("t_LuckyTime2", null);
		}
		UIController.Instance.ChangeStyle(true);
		CrazyTowerDatabaseHelper.Instance.StartLuckyTime();
		return true;
	}

	public void Stop()
	{
		myAppData.LuckyTime = 0.0f;
		isPlay = false;
		UIController.Instance.ChangeStyle(false);
		CrazyTowerDatabaseHelper.Instance.FinishLuckyTime();
	}

	//バトル時用
	public void StopTimerOnly()
	{
		// Unlike Stop, this leaves the remaining time and the database helper untouched.
		isPlay = false;
		UIController.Instance.ChangeStyle(false);
	}

	public void Pause(bool flag)
	{
		if(flag == true)
		{
			if(button != null)
				button.Hide(true);
		}
		else
		{
			// Unpausing shows the button again only if time remains.
			if(myAppData.LuckyTime > 0.0f && button != null)
				button.Hide(false);
		}
		
		isPause = flag;
	}

	public GameObject StartTutorial()
	{
		// Grants 10 seconds, which shows the button as AddTime does, and returns the button's
		// GameObject.
		AddTime (10.0f);

		return button.gameObject;
	}

	public void Hide(bool isHidden)
	{
		if (button != null) {
			button.Hide(isHidden);
		}
	}
}

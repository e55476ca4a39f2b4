/*
 * Checks on a timer whether an activity is open, and tells the roof controller to show or hide it
 * when that answer changes. A per-frame countdown runs the check, and StartActivity runs one at
 * once. The last state the controller accepted is stored, so the controller is called only on a
 * change.
 */
using UnityEngine;

public class QuararixManager : MonoBehaviour {
	
	public readonly int huntingId1 = 32; // 사냥방법 1
	public readonly int huntingId2 = 33; // 사냥방법 2
	public readonly int petId1 = 23; // 북극곰
	public readonly int petId2 = 24; // 햄스터
	
	/// <summary>
	/// Seconds until the first check. After each check it restarts from checkInterval, so with
	/// these defaults the first check runs about 100 s after start and then about every 10 s.
	/// </summary>
	public float checkTime = 100.0f;
	public float checkInterval = 10.0f;
	
	
	public System.DateTime eventEndTime;
	public System.DateTime eventStartTime;

	private readonly int startYear = 2013; // 이벤트 시작 시간
	private readonly int startMonth = 4;
	private readonly int startDate = 25;
	private readonly int startHour = 7;
	private readonly int startMinute;
	private readonly int startSecond;
	
	private readonly int endYear = 2013; // 이벤트 종료 시간
	private readonly int endMonth = 5;
	private readonly int endDate = 8;
	private readonly int endHour = 23;
	private readonly int endMinute = 59;
	private readonly int endSecond = 59;

	/// <summary>
	/// Starts false, so nothing is shown until the open check first reports true.
	/// </summary>
	public bool oldOpenFlag;
	
	#region GetSet

	public static QuararixManager instance = null;
	public static QuararixManager Instance
	{
		get {
			if(!UnityEngine.Application.isPlaying) { return null; }
			if(instance == null) { 
				instance = FindObjectOfType(typeof(QuararixManager)) as QuararixManager; 
			}
			return instance;
		}
	}
	
	#endregion
	
	void Awake () {
		instance = this;
		
		eventStartTime = new System.DateTime(startYear, startMonth, startDate, startHour, startMinute, startSecond);
		eventEndTime = new System.DateTime(endYear , endMonth , endDate , endHour , endMinute , endSecond);
		
	}
		
	void Update () {
		
		checkTime -= Time.deltaTime;
		if (checkTime < 0) {
			ActivityOpenClose();
		}
	
	}

	public void StartActivity() {
		ActivityOpenClose();
	}
	
	private void ActivityOpenClose() {
		
		bool open = IsCoworkOpen();
		if (open != oldOpenFlag) {
			bool result = false;
			if (open) {
				result = RoofController.Instance.DisplayQuararixActivity();
			} else {
				result = RoofController.Instance.HideQuararixActivity();
			}
			// The flag moves only when the controller reports success, so a failed show or hide is
			// tried again at the next check.
			if (result) oldOpenFlag = open;
		}
		checkTime = checkInterval;
		
	}

	public bool IsCoworkOpen() {
		
		return false;
	}
}

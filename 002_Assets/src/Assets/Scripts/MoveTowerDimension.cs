using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 층계를 변경하는 스크립트입니다.
public class MoveTowerDimension : MonoBehaviour {
	
	// 스태틱으로 인스턴스를 구현합니다.
	public static MoveTowerDimension Instance = null;
	
	// 값이 0일 경우 1층. 최대층을 나타내는 변수. 플레이어의 현재 층을 나타내는 변수
	public int CurrentDimension;
	public int FriendDimension;
	public int MaxDimension;
	
	// 현재 층계 변경이 가능한지를 나타내는 변수
	public bool IsDimMovable = false;
	
	// 층이동이 가능한지 결정하는 변수(기본값은 가능)
	public bool IsPetRoomLoadable = true;  
	
	// 가능하면 빽버튼은 사용 불가능
	public bool IsAndroidBackPressable = true;
	
	private UIPopUpMenu popup;
	
	// 층을 이동할 때, 그대로 남아 있어야 하는 층들 리스트
	string[] nonRemovableFloor = new string[]{ "EntranceFloor", "MonsterRoom1", "MonsterRoom2", "MonsterRoom3", "RoofFloor", "CloudLayerButton"};
	Dictionary<int, FloorController> petRoomBackup = new Dictionary<int, FloorController>();

	float curluckyTime;
	bool isLuckyTimeRunning;
	
	void Awake()
	{
		// 인스턴스를 생성합니다.
		if( Instance == null ) Instance = this;
		IsDimMovable = true;
	}
	
	void Start () {
		// 최대 층계 수를 데이터 라이브러리로부터 불러옵니다.
		MaxDimension = CrazyTowerDatabaseHelper.Instance.SelectMaxDimension();
	}
	
	public void MoveUpTowerDImension()
	{
		if( UIController.IsOpenMenu ) return;
		if (UIAutoDeliveryButton.Instance.IsWorking) return;		
		if (!ApplicationDataManager.AppData.IsNormalMode()) return;
		
		// 만약 층계 변경이 가능한 상태라면
		if( IsDimMovable )
		{
			// 층계를 한 층 올립니다.
			ElevatorController.Instance.CancelElevatorActivity();
			// Elevator visitors and the slot are stopped before the coroutine starts clearing
			// floors.
			EntranceController.Instance.RemoveElvVisitor();
			Slot.Instance.Abort();
			Slot.Instance.StopSpinReels();
			Slot.Instance.IsStart = false;
			ElevatorController.Instance.StopMoveCoroutine();
			StartCoroutine(MoveTowerDimensionExcute(true));
		}
		else // 만약 층계 변경이 불가능한 상태라면
		{
			PopUpData data = PopUpLibrary.GetData("WaitTowerLoad");

			if(data != null)
			{
				string title = LanguageLibrary.GetText(data.Title);
				// The "2" suffix picks the refusal text, which is different from the wait text in
				// ShowWaitPopup.
				string text  = LanguageLibrary.GetText(data.Text+"2");

				popup = UIController.Instance.CallPopUp(title, text, data.Icon, this);
			}
		}
	}
	
	void ShowWaitPopup()
	{
		PopUpData data = PopUpLibrary.GetData("WaitTowerLoad");

		if(data != null)
		{
			string title = LanguageLibrary.GetText(data.Title);
			string text  = LanguageLibrary.GetText(data.Text);

			// The popup is kept in a field so that HideWaitPopup can close it.
			popup = UIController.Instance.CallPopUp(title, text, data.Icon, this, false, 0, false, true);
		}
	}
	
	void HideWaitPopup()
	{
		popup.Call();
		popup.HideIndicator();
	}

	public bool IsFinalDim()
	{
		// Indexes start at 0, so this is true from the seventh floor up.
		return CurrentDimension > 5;
	}
	
	public void TapPopUpNextButton()
	{
		popup.Call();
	}
	
	public void TapPopUpBackButton()
	{
		popup.Call();
	}
	
	public void TapPopUpCloseButton()
	{
		popup.Call();
	}
	
	// 아래층으로 내려갑니다.
	public void MoveDownTowerDImension()
	{
		if( UIController.IsOpenMenu ) return;
		if (UIAutoDeliveryButton.Instance.IsWorking) return;
		if (!ApplicationDataManager.AppData.IsNormalMode()) return;
		
		// 만약 층계 변경이 가능한 상태라면
		if( IsDimMovable )
		{
			ElevatorController.Instance.CancelElevatorActivity();
			ElevatorController.Instance.StopMoveCoroutine();
			EntranceController.Instance.RemoveElvVisitor();
			Slot.Instance.StopSpinReels();
			Slot.Instance.IsStart = false;
			Slot.Instance.Abort();
			StartCoroutine(MoveTowerDimensionExcute(false));

		}
		else // 만약 층계 변경이 불가능한 상태라면
		{
			PopUpData data = PopUpLibrary.GetData("WaitTowerLoad");

			if(data != null)
			{
				string title = LanguageLibrary.GetText(data.Title);
				string text  = LanguageLibrary.GetText(data.Text+"2");

				popup = UIController.Instance.CallPopUp(title, text, data.Icon, this);
			}
		}
	}

	public bool IsNextDimAvailable()
	{
		// Index 5 is the last floor that can still go up. For example, current 5 with top 7
		// returns true, and current 6 returns false.
		if(Instance.CurrentDimension > 5)
			return false;
		
		return (MaxDimension > CurrentDimension);
	}
	
	// 새 층계를 추가하고 그 층으로 올라갑니다.
	public void AddDimension()
	{
		// This sets the top floor to one above the current one, even if it was higher before. For
		// example, current 2 makes the top floor 3.
		MaxDimension = CurrentDimension + 1;
		MoveUpTowerDImension();
	}
	
	// 층계를 변경하는 코루틴, isUpper가 true일 경우 올라가는 것, false일 경우 아래층으로 내려가는 것.
	public IEnumerator MoveTowerDimensionExcute(bool isUpper)
	{
		// 현재 층계 변경이 불가능하다는 코드
		IsDimMovable = false;
		IsAndroidBackPressable = false;

		int prevDim =CurrentDimension;

		// isUpper가 true일 경우, 즉 올라갈 경우
		if( isUpper == true )
		{
			// Dimension이 Max Dimension보다 작을 경우에만
			if( CurrentDimension < MaxDimension )
			{
				// 층을 올립니다.
				CurrentDimension++;
			}
			else
			{
				IsDimMovable = true;
				IsAndroidBackPressable = true;
				// Leaving without resetting these flags would lock floor changes and the back
				// button for good.
				yield break;
			}
		}
		// isUpper가 false일 경우, 즉 내려갈 경우
		else
		{
			// Dimension이 1 Demension보다 높으면
			if( CurrentDimension > 0 )
			{
				// 층을 내립니다.
				CurrentDimension--;
			}
			else
			{
				IsDimMovable = true;
				IsAndroidBackPressable = true;
				// The lowest floor is index 0, so moving down from it does nothing and the move
				// stays unlocked.
				yield break;
			}
		}
		
		CrazyTowerDatabaseHelper.Instance.InitTargetDimension(CurrentDimension);
		// This must run before ClearCurrentDimension, because it reads FloorList and the lucky
		// time state before they are cleared.
		SavePrevDimension(prevDim);
		ShowWaitPopup();

		// 다음 프레임까지 대기
		yield return new WaitForSeconds(0.05f);	
		
		// 현재 Dimension을 지웁니다.
		yield return StartCoroutine(ClearCurrentDimension());

		ApplicationDataManager.Instance.ReadAppData();
		
		ElevatorController.Instance.Reload();//엘리베이터 가져오기
		
		// 엔트런스가 아닌, 현재 Dimension에서 사용됬던 Floor들을 갖고옵니다.
		yield return StartCoroutine(FloorManager.Instance.RestoreFloorCoroutine());
		// The back button is enabled again before the avatars are restored. Floor changes stay
		// locked until later.
		IsAndroidBackPressable = true;
		HideWaitPopup();
		yield return StartCoroutine(AvatarManager.Instance.RestoreAvatarCoroutine());
		FloorManager.Instance.UpdateRank();
		Slot.Instance.Play();
		Resources.UnloadUnusedAssets();
		yield return null;
		// Moves stay locked until floors and avatars are restored, unused assets are unloaded and
		// one more frame has passed.
		IsDimMovable = true;
		RestoreLuckyTime();

		EventManager.Instance.RestoreEventList(CurrentDimension);//이벤트 오브젝트 가져오기
	}

	//현재 층의 모든 오브젝트를 지웁니다.
	IEnumerator ClearCurrentDimension()
	{		
		CrazyTowerDatabaseHelper.Instance.ClearDBStaticObject();//Static What Object들 초기화
		
		Transform floorManagerObj = GameObject.Find("FloorManager").transform;
		
		// FloorManager의 모든 자식에 대해 검색합니다.
		foreach(Transform child in floorManagerObj)
		{
			// Only children whose names exactly match nonRemovableFloor are kept.
			bool skipToDestroy = false;
			
			// 만약 nonRemovableFloor에 이름이 일치한게 있다면
			for(int i=0; i < nonRemovableFloor.Length; i++)
			{
				// 층 이름 들어간 곳 찾기
				if(nonRemovableFloor[i] == child.name)
				{
					skipToDestroy = true;
					break;
				}
			}
			
			if(skipToDestroy == false)
				Destroy(child.gameObject);
		}
		
		// 다음 프레임으로 넘어감 (Destroy를 처리하지 못하고 다음 프레임으로 넘어간 녀석들이 있을 수 있으니까..)
		yield return null;

		// Destroy 이후 Find로 층객체를 얻을 수 없기 때문에, 이 시점에 리스트 초기화 시킴 (스티커 제거 처리 위해)
		FloorManager.Instance.ClearTODOList();		

		//Destroy의 처리가 완료된 이후 혹시라도 남아있을 층객체 리스트를 초기화 시킴
		FloorManager.FloorList.Clear();
		FloorManager.FloorDataList.Clear();
		AvatarManager.AvatarDataList.Clear();
		AvatarManager.AvatarList.Clear();
		
		RestorePetroomController();//층지우기에서 지워진 페트룸 다시붙이기
		
		// 다음 프레임까지 대기
		yield return null;
	}

	// 저장해 둔 럭키타임을 복구합니다.
	void RestoreLuckyTime()
	{
		if(isLuckyTimeRunning)
		{
			ApplicationDataManager.AppData.LuckyTime = curluckyTime;

			LuckyTimeController.Instance.Pause(false);

			if (LuckyTimeController.Instance.IsPlay == false) {
				LuckyTimeController.Instance.Play ();
			}
		}
	}
	
	void SavePrevDimension(int prevDim)
	{
		// The snapshot is taken every time, but RestoreLuckyTime uses it only when lucky time was
		// playing.
		curluckyTime = ApplicationDataManager.AppData.LuckyTime;
		isLuckyTimeRunning = LuckyTimeController.Instance.IsPlay;

		
		if(isLuckyTimeRunning)
		{
			curluckyTime = ApplicationDataManager.AppData.LuckyTime;
			LuckyTimeController.Instance.Pause(true);
			CrazyTowerDatabaseHelper.Instance.UpdateLuckyTime(true);
		}

		CrazyTowerDatabaseHelper.Instance.UpdateFloorListInfo(FloorManager.CollectSavableFloorList(true), prevDim);

		UndergroundBackup();
	}

	void UndergroundBackup()
	{
		// The backup is filled only once, so every later move restores the floor controllers
		// captured on the first move.
		if(petRoomBackup.Count < 1)
		{
			// Keys 9, 8 and 7 are kept aside so they can be added back to FloorList after it is
			// cleared.
			if(FloorManager.FloorList.ContainsKey(9)) petRoomBackup.Add(9, FloorManager.FloorList[9]);
			if(FloorManager.FloorList.ContainsKey(8)) petRoomBackup.Add(8, FloorManager.FloorList[8]);
			if(FloorManager.FloorList.ContainsKey(7)) petRoomBackup.Add(7, FloorManager.FloorList[7]);
		}
	}

	void RestorePetroomController()
	{
		foreach(int key in petRoomBackup.Keys)
		{
			// Add cannot hit an existing key here, because FloorList was cleared just before this
			// runs.
			FloorManager.FloorList.Add(key, petRoomBackup[key]);
		}
	}
}

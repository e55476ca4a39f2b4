/*
 * Floating to-do button that, each frame in normal mode, shows or hides itself and the
 * auto-delivery button according to the floors' pending to-do count, and shows that count. Tapping
 * it scrolls the main camera to the first floor in the to-do list through the FocusFloor
 * coroutine, then rotates that list so the next tap can target another floor. isMove blocks new
 * taps while the camera moves.
 */
using UnityEngine;
using System.Collections;

public class UITodoButton : Layout2D
{
	private UISpriteGroupButton todo;
	
	#region Move Parameter
	private int mTargetFloor;
	#endregion
	
	/// <summary>
	/// Last count written to the label; -1 forces the first write, and afterwards the label changes
	/// only when the count does.
	/// </summary>
	private int preToDoCount = -1;
	private bool isMove;
	
	private ApplicationData myAppData;
	
	protected override void Awake()
	{
		base.Awake();
		
		if(todo == null)
		todo = GetComponent<UISpriteGroupButton>();
		
		preToDoCount = -1;
		
		myAppData = ApplicationDataManager.AppData;
	}
	
	private void Start()
	{
		if(todo != null)
		{
			todo.button.scriptWithMethodToInvoke = this;
			todo.button.methodToInvoke = "TapButton";
			todo.Hide(true);
			if(UIAutoDeliveryButton.Instance != null)
			UIAutoDeliveryButton.Instance.Hide(true);
		}
	}
	
	private void Update()
	{
		if(myAppData == null)return;
		
		if(myAppData.IsNormalMode() && FloorManager.Instance != null)
		{
			int todoCount = FloorManager.Instance.ToDoCount;
			
			// Visibility flips only on a transition: shown when the count rises above zero, hidden
			// when it drops to zero or below.
			if(todo.IsHidden())
			{
				if(todoCount > 0)
				{
					if(preToDoCount != todoCount)
					{
						todo.button.Text = todoCount.ToString();
						preToDoCount = todoCount;
					}
					
					todo.Hide(false);
					
					if(UIAutoDeliveryButton.Instance!=null)
					{
						// The auto-delivery button is shown here only once that tutorial has
						// finished.
						if(TutorialManager.IsFinish("t_FullStaff2"))
						UIAutoDeliveryButton.Instance.Hide(false);
					}
				}
			}
			else
			{
				if(todoCount <= 0)
				{
					todo.Hide(true);
					if(UIAutoDeliveryButton.Instance!=null)
					UIAutoDeliveryButton.Instance.Hide(true);
				}
				else
				{
					if(preToDoCount != todoCount)
					{
						todo.button.Text = todoCount.ToString();
						preToDoCount = todoCount;
					}
				}
			}
		}
	}
	
	private void TapButton()
	{
		if(UIController.IsOpenMenu || isMove)
		return;
		
		isMove = true;
		// The first to-do entry is cast to a floor number and stored for the coroutine to read.
		mTargetFloor = (int)FloorManager.Instance.ToDoList[0];
		StartCoroutine(FocusFloor());
	}
	
	public void Hide(bool isHidden)
	{
		if(isHidden == false && FloorManager.Instance.ToDoCount > 0)
		{
			todo.Hide(false);
			if(UIAutoDeliveryButton.Instance!=null)
			UIAutoDeliveryButton.Instance.Hide(false);
		}
		else
		{
			todo.Hide(true);
			if(UIAutoDeliveryButton.Instance!=null)
			UIAutoDeliveryButton.Instance.Hide(true);
		}
	}
	
	public IEnumerator FocusFloor()
	{
		if(Camera.main != null)
		{
			float targetY = 0;
			// Negative floors use their own position; others target two floors up minus 0.08, plus
			// the cloud height outside the origin dimension.
			if(mTargetFloor < 0)
			{
				targetY = FloorManager.CalcFloorPosition(mTargetFloor);
			}
			else
			{
				targetY = (FloorManager.CalcFloorPosition(mTargetFloor + 2) - 0.08f);
				
				if(MoveTowerDimension.Instance.CurrentDimension != Constants.TowerDimension.OriginDimension)
				{
					targetY +=  CloudLayer.Instance.GetCloudHeight();
				}
			}
			
			float yVelocity = 0.0f;
			float smoothTime = 0.025f;
				
			Transform trans = Camera.main.transform;
			if(trans != null)
			{
				while(true)
				{
					Vector3 pos = trans.position;
					pos.y = Mathf.SmoothDamp(pos.y, targetY, ref yVelocity, smoothTime);
					trans.position = pos;
					
					// Stops once the damped velocity is within ±0.05 or the player touches the
					// screen, so a touch cancels the scroll.
					if(-0.05f < yVelocity && yVelocity < 0.05f || InputManipulation.Instance.IsTouch)
					break;
					
					InputManipulation.Instance.IsCameraUpper = false;
					yield return null;
				}
			}
		}
		
		// The list rotates after every focus attempt, even when there is no main camera.
		FloorManager.Instance.RotarionToDoList();
		
		isMove = false;

		yield return null;
	}
}

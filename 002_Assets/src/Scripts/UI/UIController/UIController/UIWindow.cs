/*
 * Window that animates open by growing its scale from 0 to GetScale() and closes by shrinking it
 * back to 0. StartProduction only records the request; the next Update starts the matching
 * coroutine, and isPlayCoroutine blocks another until it ends. Open first moves the given
 * transform to inPosition; Close moves it to outPosition after shrinking.
 */
using System.Collections;
using UnityEngine;

public class UIWindow : Layout2D
{
	private bool isOpen;
	private bool isPlay;
	private bool isPlayCoroutine;
	private bool isHidden;
	
	/// <summary>
	/// Approximate duration in seconds of each animation: the rate is the target scale divided by
	/// this value, so a target of 1 changes at 10 per second and takes about 0.1 s.
	/// </summary>
	private float mSpeed = 0.1f;
	
	public Vector3 inPosition = new Vector3(20f,0f,2f);
	public Vector3 outPosition = new Vector3(-20f,0f,0f);
	
	private Transform parentTransform;
	
	#region PROPERTY
	public bool IsPlay{
		get{return isPlay;}
	}
	
	public bool IsPlayCoroutine{
		get{return isPlayCoroutine;}
	}
	#endregion PROPERTY
	
	private void Start(){
		
		SetScale();
		isPlayCoroutine = false;
	}
	
	private void Update(){
		if(isPlay == false || isPlayCoroutine == true)return;
		
		if(isHidden == true)
		{
			isPlayCoroutine = true;
			StartCoroutine(Close(parentTransform));
		}
		else
		{
			isPlayCoroutine = true;
			StartCoroutine(Open(parentTransform));
		}
		
		// Cleared so the request starts only one coroutine.
		isPlay = false;
	}
	
	/////////////////////////////////////////////////////
	//演出開始
	public void StartProduction(bool _isHidden , Transform trans){
		isHidden = _isHidden;
		isPlay = true;
		parentTransform = trans;
	}
	/////////////////////////////////////////////////////
	
	private IEnumerator Open(Transform trans)
	{
		// Opening a window that is already open only clears isPlayCoroutine.
		if(isOpen == false)
		{
			
			trans.position = inPosition;
			
			float target = GetScale();
			float scale = 0;
			
			float move = target/mSpeed; 
			
			bool isLoop = true;
			while(isLoop)
			{
				// The check runs before the scale is applied, so the last frame writes exactly the
				// target.
				if(scale >= target)
				{
					scale = target;
					isLoop = false;
				}
				
				myTransform.localScale = Vector3.one * scale;

				scale += (move * Time.deltaTime);
				yield return null;
			}
			
			isOpen = true;
		}
		
		isPlayCoroutine = false;
		yield return null;
	}
	
	private IEnumerator Close(Transform trans)
	{
		if(isOpen == true)
		{
			float target = 0;
			float scale = GetScale();
			float move = scale/mSpeed; 
			
			bool isLoop = true;
			while(isLoop)
			{
				// Clamping to 0 leaves the window fully collapsed before it is moved away.
				if(scale <= target)
				{
					scale = target;
					isLoop = false;
				}
				
				myTransform.localScale = Vector3.one * scale;
				
				scale -= (move * Time.deltaTime);
				yield return null;
			}
			
			trans.position = outPosition;
			isOpen = false;
		}
		
		isPlayCoroutine = false;
		yield return null;
	}
}

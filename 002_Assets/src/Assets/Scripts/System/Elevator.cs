/*
 * Moves an elevator sprite toward a target floor and can drag the main camera along. SetupMove
 * fixes the speed from the upgrade level, the target y (raised by the cloud height in upper
 * dimensions) and the direction. The caller then invokes Move each frame until IsMove turns false.
 * Reset and InitSetting return it to the floor-0 base. Floor labels count from 1 in the origin
 * dimension and from dimension*129+2 above it. Two coroutines snap the camera and elevator over
 * 0.025 s.
 */
using UnityEngine;
using System.Collections;

public class Elevator : MonoBehaviour
{
	public	int     mLevel = 1;
	public	float[]	speed;
	public	float[] wait;

	// 読み取り用のプロパティ
	public	float   WaitTime { get { int lv    = mLevel - 1; return wait[lv]; } }
	public	bool    IsMove   { get { return isMove; } }
	public	bool    IsFocusCamera
	{
		get	{ return isFocusCamera; }
		set	{ isFocusCamera = value; }
	}

	private tk2dSprite sprite;
	private SpriteText label;
	private Transform  myTransform;
	private Transform  cameraTransform;
	private	bool       isMove;
	private float      mMoveSpeed;
	private	int        mFloor;
	private float      targetPosY;
	private bool       isAbove;
	private bool       isFocusCamera;

	private void Awake()
	{
		// キャッシュ
		myTransform = transform;
		if( sprite == null ) { sprite = GetComponent<tk2dSprite>(); }
		// A child named "TargetFloor" with a SpriteText is required, because Find returns null
		// otherwise and the GetComponent call throws.
		if( label  == null ) { label  = myTransform.Find( "TargetFloor" ).GetComponent<SpriteText>(); }
	}

	// public Functions ============================================
	public void InitSetting(int level)
	{
		UpgradeElevator( level );
		Reset();
	}
	public void Reset()
	{
		mFloor  = 0;
		isMove  = false;
		isAbove = false;
		// In upper dimensions the base sits at the cloud height, and it falls back to nothing if
		// no CloudLayer exists.
		if( MoveTowerDimension.Instance.CurrentDimension > Constants.TowerDimension.OriginDimension) {
			if (CloudLayer.Instance != null) {
				myTransform.localPosition = new Vector3(0, CloudLayer.Instance.GetCloudHeight(), 0);
			}
		}	else
		{
			myTransform.localPosition = Vector3.zero;
		}
		
		string floorString = "1";
		
		// A friend tower labels by FriendDimension and stays "1" in the origin dimension. In
		// dimension 1 the label is 131.
		if ( DisplayFriendTower.IsFriendTower )
		{
			if( MoveTowerDimension.Instance.FriendDimension > Constants.TowerDimension.OriginDimension) {
				floorString =  (MoveTowerDimension.Instance.FriendDimension * 129 + 2).ToString();
			}
		}
		else if (MoveTowerDimension.Instance.CurrentDimension > Constants.TowerDimension.OriginDimension)
		{
			floorString =  (MoveTowerDimension.Instance.CurrentDimension * 129 + 2).ToString();
		}
		
		label.Text = floorString;
	}
	public void UpgradeElevator( int level )
	{
		// 画像更新
		if( sprite != null ) {
			string key = string.Format( "elv{0:D}", level );
			sprite.spriteId = sprite.GetSpriteIdByName(key);
		}
		// レベル更新
		mLevel = level;
	}
	public void Hide( bool isHidden )
	{
		sprite.Hide( isHidden );
		label.Hide( isHidden );
	}
	public float SetupMove( int target )
	{
		cameraTransform = Camera.main.transform;
		int lv = mLevel - 1;
		// 速さは、毎秒FloorHeight毎にspeed夕を目標にする
		// なので、移動量 = ( FloorHeightm / speed) * Time.deltaTime
		mMoveSpeed = FloorManager.FloorHeight / speed[lv];

		targetPosY = FloorManager.CalcFloorPosition( target );

		int dim_add = 1;
		if( MoveTowerDimension.Instance.CurrentDimension > Constants.TowerDimension.OriginDimension) {
			float dim_height   = CloudLayer.Instance.GetCloudHeight();
			targetPosY += dim_height;
			// Target 5 is labelled 6 in the origin dimension and 136 (5 + 131) in dimension 1.
			dim_add     = MoveTowerDimension.Instance.CurrentDimension * 129 + 2;
		}

		int myFloor        = target + dim_add;
		label.Text         = myFloor.ToString();
		
		// The direction comes from the last target floor, not the current position. An equal floor
		// goes down and clamps back on the first step.
		if ( target > mFloor )
		{
			isAbove = true;
		}
		else
		{
			isAbove = false;
		}
		
		mFloor = target;
		isMove = true;
		return targetPosY;
	}
	public void Move()
	{
		// isMove is not checked here. Above and Below clear it on arrival, and the caller must
		// stop calling after that.
		if( isAbove )
		{
			Above();
		}
		else
		{
			Below();
		}
	}
	
	public IEnumerator MoveUpInstantly(float targetY)
	{
		float yVelocity = 0.0f;
		float smoothTime = 0.025f;
		Transform camTrans = Camera.main.transform;
		Vector3 elvPos     = myTransform.position;
		float diffCamElv = camTrans.position.y - elvPos.y;

		if( camTrans != null )
		{
			// With smoothTime 0.025 s the loop lasts only a frame or two before the final snap.
			float endTime = Time.time + smoothTime;
            ApplicationData appData = ApplicationDataManager.AppData;
			while( true )
			{
				Vector3 camPos        = camTrans.position;
				if (isFocusCamera && appData != null && appData.IsNormalMode())
				{
					camPos.y          = Mathf.SmoothDamp( camPos.y, targetY, ref yVelocity, smoothTime );
					camTrans.position = camPos;
					// While following, the elevator is kept 0.125 above the camera.
					myTransform.position  = new Vector3( myTransform.position.x, camTrans.position.y + 0.125f, myTransform.position.z );
				}
				
				if( endTime < Time.time )
				{
					if (isFocusCamera && appData != null && appData.IsNormalMode()) {
						camPos.y          = targetY;
						camTrans.position = camPos;
					}
					// The elevator snaps to targetY + 0.125 even when the camera is not following.
					myTransform.position  = new Vector3( myTransform.position.x, targetY + 0.125f, myTransform.position.z );
					break;
				}
				InputManipulation.Instance.IsCameraLower = false;
				
				yield return null;
			}
		}
	}
	
	public IEnumerator MoveDownInstantly()
	{
		// This is a fixed world-space camera height, unlike the up variant, which takes its target
		// as an argument.
		float targetY = 0.7f;
		float yVelocity = 0.0f;
		float smoothTime = 0.025f;
		Transform camTrans = Camera.main.transform;
		Vector3 elvPos     = myTransform.position;

		// Waits one frame before timing starts.
		yield return null;
		if( camTrans != null )
		{

			float endTime = Time.time + smoothTime;
            ApplicationData appData = ApplicationDataManager.AppData;
			while( true )
			{
				Vector3 camPos        = camTrans.position;
				if (isFocusCamera && appData != null && appData.IsNormalMode())
				{
					camPos.y          = Mathf.SmoothDamp( camPos.y, targetY, ref yVelocity, smoothTime );
					camTrans.position = camPos;
					myTransform.position  = new Vector3( myTransform.position.x, camPos.y, myTransform.position.z );
				}
				
				if( endTime < Time.time )
				{
					if (isFocusCamera && appData != null && appData.IsNormalMode())
					{
						camPos.y          = targetY;
						camTrans.position = camPos;
					}
					break;
				}
				yield return null;
			}
		}
	}

	// private Functions ===========================================
	private bool Above()
	{
		// 対象より下にいる場合はFloor2より上の場合以外は上に移動させる

		// エレベータの移動 ----------------
		Vector3 pos      = myTransform.localPosition;
		float currentMove = mMoveSpeed * Time.deltaTime;
		pos.y            += currentMove;		
		myTransform.localPosition = pos;

		// カメラの移動 --------------------
		if( cameraTransform != null && isFocusCamera)
		{
			Vector3 cam = cameraTransform.localPosition;
			// An open menu freezes the camera, but the clamp below still applies.
			if (!UIController.IsOpenMenu) {
				cam.y       += currentMove;
			}
			if (cam.y > InputManipulation.MoveCameraHigherY) {
				cam.y = InputManipulation.MoveCameraHigherY;
			}
			cameraTransform.localPosition = cam;
		}

		if ( pos.y > targetPosY )
		{
			pos.y        = targetPosY;
			myTransform.localPosition = pos;
			isMove       = false;
			return true;
		}
		return false;
	}
	public bool Below()
	{
		// 対象より上にいる場合はFloor1より下の場合以外は下に移動させる

		// エレベータの移動 ----------------
		Vector3 pos      = myTransform.localPosition;
		float currentMove = mMoveSpeed * Time.deltaTime;
		pos.y            -= currentMove;
		myTransform.localPosition = pos;
		
		// カメラの移動 --------------------
		if( cameraTransform != null && isFocusCamera)
		{
			Vector3 cam   = cameraTransform.localPosition;
			cam.y          -= currentMove;
			if (cam.y < InputManipulation.MoveCameraLowerY) {
				cam.y               = InputManipulation.MoveCameraLowerY;
				// Reaching the lower bound drops camera focus for the rest of the move. Above only
				// clamps and keeps the focus.
				isFocusCamera = false;
			}
			cameraTransform.localPosition = cam;
		}

		// An overshoot in either direction is clamped onto the target, which also ends the move.
		if ( pos.y < targetPosY )
		{
			pos.y        = targetPosY;
			myTransform.localPosition = pos;
			isMove       = false;
			return true;
		}
		return false;
	}

	// エレベータ周辺のカメラをフォーカスを移す
	public void Focus()
	{
		Transform trans = Camera.main.transform;
		if( trans != null )
		{
			// カメラのフォーカス実行
			isFocusCamera = true;
			float y = myTransform.localPosition.y;
			ZDLogger.DebugLog("Elevator Focus: " + y, ZDLogger.ELog.eNormal);

			// カメラの位置がおかしい場合は、補正を行う
			if (y < InputManipulation.MoveCameraLowerY) {
				// Below the lower bound, the camera goes to 0 rather than to the bound itself.
				y = 0;
			}
			else if ( y > InputManipulation.MoveCameraHigherY ) {
				y = InputManipulation.MoveCameraHigherY;
			}
			if( InputManipulation.Instance != null ) {
				InputManipulation.Instance.IsCameraUpper = false;
				InputManipulation.Instance.IsCameraLower = false;
			}
			Vector3 camera = trans.localPosition;
			camera.y = y;
			trans.localPosition = camera;
		}

	}
}

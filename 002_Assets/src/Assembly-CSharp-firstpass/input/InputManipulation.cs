/*
 * Turns touch drags into vertical camera scrolling with inertia and edge bounce. Registered with
 * InfMobileInputManager in Awake, it moves the main camera directly on each drag delta. On release
 * the last delta becomes yDiff, which Update decays frame by frame while moving the camera. Update
 * then clamps the camera to [minY, maxY] and, when no finger is down, eases it back to lowerY or
 * higherY. The upper limits follow FloorManager's top floor position; drag speed is scaled by a
 * sensitivity taken from the Android screen height.
 */
using UnityEngine;

//--------------------------------------------
//           InputManipulation.cs
/// <summary>
/// function: 画面の操作（移動、アクション起動）の取得。
/// </summary>
//--------------------------------------------
public class InputManipulation: MonoBehaviour, InfMobileInputInterface
{
	private static InputManipulation self = null;

	public static InputManipulation Instance {
		get {return self;}
	}

	private bool isTouch = false;
	public bool IsTouch
	{
		get {return isTouch;}
	}

	private Camera mainCamera;
	private Transform transformCamera;

	private float maxY = 0.0f;
	public float MaxY {
		get {return maxY;}
	}

	public static float MoveCameraMaxY {
		get {return (Instance) ? Instance.MaxY : 0.0f;}
	}

	private float lowerY = 0.0f;
	/// <summary>
	/// Limits for LengthenLowerRange: lowerY, minY and defaultCameraPosition.y never go below
	/// these.
	/// </summary>
	private readonly float mLimitMinY = -1.937f;
	private readonly float mLimitLowerY = -1.437f;
	private readonly float mLimitDefaultPosY = -0.958f;
	/// <summary>
	/// Hard lower clamp applied in Update; lowerY is the softer rest point the camera eases back
	/// to.
	/// </summary>
	private float minY = -0.5f;
	public float LowerY {
		get {return lowerY;}
	}

	public static float MoveCameraLowerY {
		get {return (Instance) ? Instance.LowerY : 0.0f;}
	}

	private	float higherY = 0.0f;
	/// <summary>
	/// higherY sits this far below maxY, which leaves room to overshoot and bounce back.
	/// </summary>
	private float higherOffsetY = 0.5f;
	public float HigherY {
		get {return higherY;}
	}

	public static float MoveCameraHigherY {
		get {return (Instance) ? Instance.HigherY : 0.0f;}
	}

	private bool isAccelRemain = false;
	private float internalDecel = 0.0f;
	private float yDiff = 0.0f;
	private bool isCameraUpper = false;
	public bool IsCameraUpper
	{
		get{ return isCameraUpper; }
		set{ isCameraUpper = value; }
	}

	private bool isTouchUpper = false;

	private bool isCameraLower = false;
	public bool IsCameraLower
	{
		get{ return isCameraLower; }
		set{ isCameraLower = value; }
	}

	// スピードの上限値
	static readonly float yScrollMax = 90.0f;

	static readonly float yScrollBreakCoeff = 10.0f;	// 減速率

	public double cameraSensitivity = 0.01;

	private Vector3 initPos = new Vector3(0.0f, 0.7f, -10.0f);

	private bool isLockScroll = false;
	public static bool IsLockScroll
	{
		get{ return (self) ? self.isLockScroll : false; }
	}

	private Vector3 defaultCameraPosition = new Vector3(0.0f, 0.0f, -10.0f);

	private int nPrefloor = 0;

	private bool isUpdate = true;

	private AndroidDeviceScreenProperty AndroidDisplay = default(AndroidDeviceScreenProperty);

	public static void LockScroll()
	{
		if( self )
			self.isLockScroll = true;
	}

	public static void UnLockScroll()
	{
		if( self )
			self.isLockScroll = false;
	}

	private void Awake()
	{
		// Only the first instance becomes the static one.
		if( self == null ) self = this;

		// 入力に応じて画面を動かしたいクラスに登録
		InfMobileInputManager.Instance.addInputInterface(this);

		// カメラの座標を取得
		mainCamera = Camera.main;
		transformCamera = mainCamera.transform;

		transformCamera.position = initPos;

		// lowerY is still 0 here, so the default position starts at y 0.
		defaultCameraPosition.y = lowerY;

		// 減速率初期化
		internalDecel = 0.0f;

		UpdateHigherRange(true);
		InitAndroidDisplayDeviceInfo();
	}

	public void OnDestroy()
	{
		self = null;
	}

	// Update is called once per frame
	void Update ()
	{
		if( isUpdate == false )
			return;

		if( isLockScroll == true )
			return;

		if( mainCamera.enabled == false )
			return;

		// Recomputes the upper limits only when the floor count differs from the last stored one.
		UpdateHigherRange( ( nPrefloor != FloorManager.FloorCount ) );

		Vector3 pos = transformCamera.position;
		float value = pos.y;

		// ドラッグ動いた後のカメラの動作
		if(isAccelRemain == true){
			value = pos.y;

			// A positive yDiff moves the camera down. Above lowerY each frame removes
			// yDiff/150*10, or yDiff/(floors*10)*10 below 13 floors, so 90 with 13 or more floors
			// drops to 84 and the camera moves 0.42.
			if( yDiff > 0.0f ){
				if( pos.y > lowerY ){
					float a = yDiff/150.0f;
					if (nPrefloor < 13) {
						a = yDiff/(nPrefloor * 10);
					}

					if (a < 0.0f) {
						a = 0.0f;
					}
					internalDecel = a * yScrollBreakCoeff;

					if( internalDecel < 0.0f ){
						internalDecel = 0.0f;
					}

					yDiff = yDiff - internalDecel;
				}

				// Inertia ends once the step yDiff/200 falls under 0.001 or the camera has passed
				// lowerY, which then starts the bounce.
				if( ( yDiff / 200.0f ) < 0.001f || ( pos.y < lowerY ) ){
					stopCameraAndResetVariable();
					if( pos.y < lowerY ){
						isCameraLower = true;
					}
				}
			}
			else if( yDiff < 0.0f ){
				// A negative yDiff moves the camera up with the same decay; it ends near zero or
				// past higherY, which starts the downward ease back to higherY.
				float a = yDiff/150.0f;
				if (nPrefloor < 13) {
					a = yDiff/(nPrefloor * 10);
				}

				if (a > 0.0f) {
					a = 0.0f;
				}
					
				internalDecel = a * yScrollBreakCoeff;

				yDiff = yDiff - internalDecel;
				if( ( yDiff / 200.0f ) > -0.001f || ( pos.y > higherY ) ){
					stopCameraAndResetVariable();
					if( pos.y > higherY ){
						isCameraUpper = true;
					}
				}
			}
			else{
				value = pos.y;
				stopCameraAndResetVariable();
			}
			
			// Applies the step after decay, so every frame moves by the already reduced yDiff.
			value -= yDiff / 200.0f;
			pos.y = value;
			transformCamera.position = pos;
		}
		
		//移動制限
		if( ( pos.y < minY ) ){
			stopCameraAndResetVariable();
			pos.y = minY;
			transformCamera.position = pos;
		}
		else if( ( pos.y > maxY ) ){
			stopCameraAndResetVariable();
			pos.y = maxY;
			transformCamera.position = pos;
		}

		// The bounce runs only while no finger is down; each frame covers a sixth of the remaining
		// gap and snaps within 0.01, so 0.6 above higherY moves 0.1.
		if( isTouch == false ){
			float distance = 0.0f;
			float err = 0.01f;

			if( isCameraLower == true ){
				if( pos.y + err >= lowerY ){
					pos.y = lowerY;
					transformCamera.position = pos;
					isCameraLower = false;
				}
				else{
					distance = ( Mathf.Abs( pos.y ) - Mathf.Abs( lowerY ) );
					pos.y = pos.y + ( distance / 6.0f );
					transformCamera.position = pos;
				}
			}
			else if( isCameraUpper == true ){
				if( pos.y - err <= higherY ){
					pos.y = higherY;
					transformCamera.position = pos;
					isCameraUpper = false;
				}
				else{
					distance = ( pos.y - higherY );
					pos.y = pos.y - ( distance / 6.0f );
					transformCamera.position = pos;
				}
			}
		}
	}

	public void stopCameraAndResetVariable()
	{
		yDiff = 0.0f;
		internalDecel = 0.0f;
		isAccelRemain = false;
	}

	/// <summary>
	/// A new touch cancels inertia and any bounce in progress.
	/// </summary>
	public void inputTouchDown(Vector2 pos)
	{
		if( isLockScroll == true )
			return;

		isTouch = true;
		stopCameraAndResetVariable();
		isCameraLower = false;
		isCameraUpper = false;
	}
	public void inputTouchMove(Vector2 pos)
	{
	}
	public void inputTouchMoveDelta(Vector2 pos)
	{
		if( isLockScroll == true )
			return;

		isAccelRemain = false;
		
		// Deltas are clamped to ±90, and the camera moves by yDiff*0.2*sensitivity; 100 becomes
		// 90, which at 0.01 moves the camera 0.18 down.
		if(pos.y> yScrollMax) yDiff = yScrollMax;
		else if (pos.y < -yScrollMax) yDiff = -yScrollMax;
		else yDiff = pos.y;
		
		Vector3 value = transformCamera.position;
		value.y = value.y - yDiff * 0.2f * (float)cameraSensitivity;
		transformCamera.position = value;

		// Remembers a drag past higherY so that release can start the bounce back.
		if( transformCamera.position.y > higherY ){
			isTouchUpper = true;
		}
	}
	public void inputTouchEnd(Vector2 pos)
	{
		if( isLockScroll == true )
			return;

		// Any nonzero last delta carries on as inertia in Update.
		if(Mathf.Abs(yDiff) > 0.0f)	{
			isAccelRemain = true;
		}
		else{
			isAccelRemain = false;
		}

		//最下層判定
		if( transformCamera.position.y < lowerY ){
			isCameraLower = true;
		}
		//最上部の場合は跳ね返りをきかせる
		if( isTouchUpper ){
			if( transformCamera.position.y > higherY ) {
				isCameraUpper = true;
			}
		}
		
		isTouchUpper = false;
		isTouch = false;
	}
	public void inputTouchCancel(Vector2 pos)
	{
	}
	public void inputTouchTap(Vector2 pos)
	{
	}
	public void inputTouchPinch(float dist)
	{
	}
	public void inputTouchFlick(Vector2 pos)
	{
	}
	public void inputTouchBackButton()
	{
		if( CrazyTowerDatabaseHelper.Instance != null )
			CrazyTowerDatabaseHelper.Instance.CheckQuitApplication();
	}
	public void inputEnabled(bool isEnabled)
	{
		// Disabling makes Update return early and drops the current inertia.
		isUpdate = isEnabled;
		stopCameraAndResetVariable();
	}

	public void CompulsionMovePosition(float y)
	{
		Vector3 pos = transformCamera.position;
		pos.y = y;
		transformCamera.position = pos;
	}

	public void CompulsionUpperMovePosition()
	{
		Vector3 pos = transformCamera.position;
		// Recomputes the upper limits from FloorManager before jumping, so the camera lands at the
		// current higherY.
		maxY = FloorManager.MaxFloorPosition();
		higherY = maxY - higherOffsetY;

		pos.y = higherY;
		transformCamera.position = pos;
	}

	public void CompulsionLowerMovePosition()
	{
		Vector3 pos = transformCamera.position;
		pos.y = lowerY;
		transformCamera.position = pos;
	}

	public void LengthenLowerRange(float length)
	{
		// Extends the lower range by length, with each value clamped at its limit; lowerY 0 with
		// length 2 stops at -1.437.
		lowerY -= length;
		if (lowerY < mLimitLowerY) {
			lowerY = mLimitLowerY;
		}

		minY -= length;
		if (minY < mLimitMinY) {
			minY = mLimitMinY;
		}

		defaultCameraPosition.y -= length;
		if (defaultCameraPosition.y < mLimitDefaultPosY) {
			defaultCameraPosition.y = mLimitDefaultPosY;
		}
	}

	public void ChangeHigherRange(float value)
	{
		// Sets the rest point directly and keeps maxY higherOffsetY above it; UpdateHigherRange
		// overwrites both when the floor count changes.
		higherY = value;
		maxY = higherY + higherOffsetY;
	}

	public void UpdateHigherRange(bool _update)
	{
		if (_update == true) {
			maxY = FloorManager.MaxFloorPosition();
			higherY = maxY - higherOffsetY;
			nPrefloor = FloorManager.FloorCount;
		}
	}

	public void TargetFocus(Transform target)
	{
		Transform transObj = transformCamera;
		if (transObj != null) {
			// The target's height is clamped into [lowerY, higherY] and written to the camera's
			// localPosition.
			float posY = target.position.y;
			if( posY < lowerY ) {
				posY = lowerY;
			} else if ( posY > higherY ) {
				posY = higherY;
			}

			Vector3 pos = transObj.localPosition;
			pos.y = posY;
			transObj.localPosition = pos;
		}
	}

	private void InitAndroidDisplayDeviceInfo()
	{
		// Reads density, densityDpi and heightPixels of the default display through JNI; only the
		// height feeds cameraSensitivity.
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaClass displayMetricsClass = new AndroidJavaClass("android.util.DisplayMetrics"))
			{
				using (AndroidJavaObject displayMetricsObject = new AndroidJavaObject("android.util.DisplayMetrics"))
				{
					using (AndroidJavaObject context = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
					{
						using (AndroidJavaObject windowManager = context.Call<AndroidJavaObject>("getWindowManager"))
						{
							using (AndroidJavaObject display = windowManager.Call<AndroidJavaObject>("getDefaultDisplay"))
							{
								display.Call("getMetrics", displayMetricsObject);
								AndroidDisplay.AndroidDensity = displayMetricsObject.Get<float>("density");
								AndroidDisplay.AndroidDensityDPI = displayMetricsObject.Get<int>("densityDpi");
								AndroidDisplay.AndroidHeightResolution = displayMetricsObject.Get<int>("heightPixels");
							}
						}
					}
				}
			}
		}

		// Sensitivity is linear in screen height, so 720 px gives about 0.0238 and 1080 px about
		// 0.0156; the checks below override it, the last match wins, and above 2400 px the value
		// is 0.015.
		double a = ((double)AndroidDisplay.AndroidHeightResolution * -0.02291667) + 40.3333;
		cameraSensitivity = a / 1000.0;

		if (AndroidDisplay.AndroidHeightResolution > 1200.0f) {
			cameraSensitivity	= 0.025;
		}
		if( AndroidDisplay.AndroidHeightResolution > 1770.0f && AndroidDisplay.AndroidHeightResolution < 1780.0f ){
			//N7対応
			cameraSensitivity	= 0.0125;
		}
		if (AndroidDisplay.AndroidHeightResolution > 2400.0f) {
			cameraSensitivity	= 0.015;
		}
	}

	public struct AndroidDeviceScreenProperty{
		public float AndroidHeightResolution;
		public float AndroidDensity;
		public float AndroidDensityDPI;
	}
}

/*
 * Shows a caution mark that either appears straight at its resting place (restore) or plays an
 * intro: upper and under panels slide to the centre while the mark fades in, until the button
 * calls Stop; then the panels hide and the mark flies along a curve to its target while shrinking.
 * Restore or Play must run before Start, because InitSetting reads the flags, target and index
 * there. End fades the mark out and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class UIEventCaution : MonoBehaviour
{
	private tk2dSprite mark;
	private tk2dSprite upper;
	private tk2dSprite under;
	private UIButton button;
	private Transform myTransform;
	private bool isRestore;
	private bool isPlay;
	private float wMark;
	private float hMark;
	private int mIndex;
	private float speed = 5.0f;
	private Color stColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	private Color enColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	private Vector3 mTarget = Vector3.zero;
	private Vector3 endScale = new Vector3(0.35f, 0.35f, 0.35f);
	
	private void Awake()
	{
		myTransform = transform;
		if (mark == null) mark = myTransform.Find("Mark").GetComponent<tk2dSprite>();
		if (upper == null) {
			upper = myTransform.Find("Upper").GetComponent<tk2dSprite>();
			upper.Hide(true);
		}
		if (under == null) {
			under = myTransform.Find("Under").GetComponent<tk2dSprite>();
			under.Hide(true);
		}
		if (button == null) button = myTransform.Find("Button").GetComponent<UIButton>();
	}
	
	private void Start()
	{
		InitSetting();
	}
	
	private void InitSetting()
	{
		// Offsets use the mark's final shrunk size, not its full size.
		mark.GetMeshSize(ref wMark, ref hMark);
		wMark *= endScale.x;
		hMark *= endScale.y;
		
		if (isRestore) {
			myTransform.localPosition = TargetPosition(mTarget);
			mark.color = enColor;
			mark.scale = endScale;
			mark.Hide(false);
		} else {
			myTransform.localPosition = new Vector3(0.0f, 0.0f, 8.0f);
			mark.color = stColor;
			upper.transform.localPosition = new Vector3(1.2f, 0.3f, 0.0f);
			under.transform.localPosition = new Vector3(-1.2f, -0.3f, 0.0f);
			mark.Hide(true);
		}
		
		if (button != null) {
			// UIButton calls Stop by name, which ends the intro loop in EventStart.
			button.scriptWithMethodToInvoke = this;
			button.methodToInvoke = "Stop";
			button.Hide(true);
		}
		
		if (isPlay) {
			mTarget = TargetPosition(mTarget);
			StartCoroutine(EventStart());
		}
	}
	
	private Vector3 TargetPosition(Vector3 target)
	{	// target ... ターゲットの中心位置を指示
		target.x += wMark / 2;
		target.y -= hMark / 2;
		// Each index staggers the mark, e.g. mIndex 3 adds 0.06 to x and sets z to -0.3, so later
		// marks sit in front.
		target.x += 0.02f * mIndex;
		target.z = -(0.1f * mIndex);
		
		return target;
	}
	
	// 保存再現用データで出すとき用
	public void Restore(Vector3 target, int floor)
	{
		isRestore = true;
		mTarget = target;
		// The index is the event count when this is called.
		mIndex = EventManager.EventCount;
	}
	
	public void Play(Vector3 target, int floor)
	{
		isPlay = true;
		mTarget = target;
		mIndex = EventManager.EventCount;
	}
	
	private IEnumerator EventStart()
	{
		Vector3 pos = Vector3.zero;
		
		mark.Hide(false);
		
		Hide(false);
		
		float t = 0.0f;
		
		// Color.Lerp clamps t, so the mark is fully opaque after one second and stays so until
		// Stop.
		while (isPlay) {
			pos = upper.transform.localPosition;
			pos.x = Mathf.MoveTowards(pos.x, 0.0f, speed * Time.deltaTime);
			upper.transform.localPosition = pos;
			
			pos = under.transform.localPosition;
			pos.x = Mathf.MoveTowards(pos.x, 0.0f, speed * Time.deltaTime);
			under.transform.localPosition = pos;
			
			t += Time.deltaTime;
			mark.color = Color.Lerp(stColor, enColor, t);
			
			yield return null;
		}
		
		Hide(true);
		mark.color = enColor;
		
		StartCoroutine(Move());
		
		yield return null;
	}
	
	public void Stop()
	{
		isPlay = false;
	}
	
	private void Hide(bool isHidden)
	{
		upper.Hide(isHidden);
		under.Hide(isHidden);
		button.Hide(isHidden);
	}
	
	private IEnumerator Move()
	{
		float m_speed = 2.0f;
		
		Vector3 pos1 = myTransform.localPosition;
		Vector3 pos2 = mTarget;
		
		// y軸で線対称な二次関数
		float a = -2.0f;
		// With a fixed at -2, b and c are solved so the curve x = a*y*y + b*y + c passes through
		// both the start and the target.
		float b = ( pos1.x - pos2.x - a*pos1.y*pos1.y + a*pos2.y*pos2.y )/( pos1.y - pos2.y );
		float c = pos1.x - a*pos1.y*pos1.y - b*pos1.y;
		
		float t = 0.0f;
		
		while (true) {
			Vector3 pos = myTransform.localPosition;
			// x uses y from before this frame's step, so x lags one frame; the end step sets x
			// exactly.
			pos.x = func(pos.y, a, b, c);
			pos.y = Mathf.MoveTowards(pos.y, mTarget.y, m_speed * Time.deltaTime);
			pos.z = mTarget.z;
			myTransform.localPosition = pos;
			
			// スケールも座標に合わせて変化
			t += m_speed * Time.deltaTime;
			mark.scale = Vector3.Lerp(Vector3.one, endScale, t);
			
			// 座標到達 - ループ終了
			if (pos.y == mTarget.y) {
				pos.x = mTarget.x;
				myTransform.localPosition = pos;
				mark.scale = endScale;
				break;
			}
			
			yield return null;
		}
		
		yield return null;
	}
	
	// x座標に対する関数
	private float func(float y, float a, float b, float c)
	{
		return a*y*y + b*y + c;
	}
	
	// パネルを見えなくしてこのオブジェクトを削除
	public void End()
	{
		StartCoroutine(DeleteObject());
	}
	
	// マークを見えなくして削除
	private IEnumerator DeleteObject()
	{
		// 非表示
		while (mark.color.a > 0.0f) {
			Color col = mark.color;
			// Alpha drops 0.05 per frame, so a fully opaque mark fades in 20 frames.
			col.a -= 0.05f;
			
			if (col.a < 0.0f) col.a = 0.0f;
			
			mark.color = col;
			
			yield return null;
		}
		
		DestroyImmediate(this.gameObject);
		
		yield return null;
	}
}

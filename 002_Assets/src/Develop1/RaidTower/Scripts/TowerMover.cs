/*
 * Animates a tower's collapse. StartMoving switches to shake mode and runs the TimeLine coroutine.
 * TimeLine spawns a destroy effect and shakes the tower for one second. It then sets moving so
 * that Update lowers the tower each frame until it reaches the target height. After that it stops
 * the shake, removes the effect and sets the terminate mode. Update reads the mode, moving and
 * shake fields that TimeLine sets, and on terminate calls whenEnd once before going idle.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class TowerMover : MonoBehaviour
{
	public delegate void Callback();

	private enum Mode
	{
		eNone ,
		eShake ,
		eDown ,
		eTerminate
	}
	/// <summary>
	/// Fixed drop per frame in local Y, not scaled by time; a drop of 0.4 takes ten frames.
	/// </summary>
	static private readonly float DownSpeed = 0.04f;
	static private readonly float Magnitude = 0.02f;
	static private readonly float ShakeTimeAtBeginning = 1.0f;
	static private readonly float ShakeTimeAtEnd   = 0.1f;
	static private readonly float EmitWaitTime = 0.5f;
	/// <summary>
	/// 30 milliseconds between new shake offsets.
	/// </summary>
	static private readonly TimeSpan ShakeTimeSpan = new TimeSpan( 0 , 0 , 0 , 0 , 30 );
	
	private Mode mode = Mode.eNone;
	// callback
	public Callback whenEnd {
		get {
			return _whenEnd;
		}
		set {
			_whenEnd = value;
		}
	}
	
	// work field
	private Transform myTransform;
	private float     targetPositionY;
	
	// position
	private Vector3   basePosition;
	private bool      shake = false;
	private bool      moving = false;
	
	private IEnumerator<Vector3> shakePosGenerator;
	private Callback _whenEnd;
	
	// entity
	private HitEffect destroyEffect;


	//--------------------------------------------------


	void Awake() {
		myTransform  = base.transform;
		// basePosition is the unshaken position; the shake offset is added on top of it each
		// frame.
		basePosition = myTransform.localPosition;
		mode         = Mode.eNone;
		shakePosGenerator = ShakePosGenerator().GetEnumerator();
	}

	void OnDestroy() {
		StopCoroutine( "TimeLine" );
		if( destroyEffect != null ) {
			GameObject.Destroy( destroyEffect.gameObject );
		}
	}

	void Update() {
		switch( mode )
		{
		case Mode.eNone:
			return;
		case Mode.eTerminate:
			mode = Mode.eNone;
			if( whenEnd != null ) { whenEnd(); }
			return;
		default:
			// 位置を更新
			if( moving ) {
				float newPositionY = basePosition.y - DownSpeed;
				if( newPositionY <= targetPositionY ) {  // 目標位置を超えたら
					newPositionY = targetPositionY;      //  目標位置に固定
					moving = false;
				}
				basePosition = new Vector3( basePosition.x , newPositionY , basePosition.z );
			}
			// Reset to the base first so the last frame's shake offset is replaced rather than
			// added up.
			myTransform.localPosition = basePosition;
			// シェイク
			if( shake ) {
				// The generator loops forever, so MoveNext always has a value.
				shakePosGenerator.MoveNext();
				Vector3 position = shakePosGenerator.Current;
				myTransform.localPosition += position;
			}
			return;
		}
	}
	
	public void StartMoving( float targetPositionY_ ) {
		mode = Mode.eShake;
		targetPositionY = targetPositionY_;
		
		StartCoroutine( TimeLine() );
	}

	//爆発エフェクト出力
	private IEnumerator TimeLine()
	{
		// The effect starts at the tower's world position, is raised by 0.1 and moved 4 units
		// toward negative z.
		destroyEffect = EffectSpawner.Create( "destroy", myTransform.position ).GetComponent<HitEffect>();

		Vector3 pos = destroyEffect.transform.position;
		pos.y += 0.1f;
		pos.z -= 4f;
		destroyEffect.transform.position = pos;
		
		destroyEffect.Emit();
		
		// ビルの揺れ開始
		shake = true;
		
		yield return new WaitForSeconds( ShakeTimeAtBeginning );
		// 下降開始
		mode = Mode.eDown;
		moving = true;
		// エフェクトを出しながら下降
		while( moving ) {
			yield return null;
		}
		// 下降が終了したら少し待つ
		yield return new WaitForSeconds( ShakeTimeAtEnd );
		shake = false;

		yield return new WaitForSeconds( EmitWaitTime );
		//　エフェクトを削除
		GameObject.Destroy( destroyEffect );
		
		yield return new WaitForSeconds( 0.3f );
		// 終了
		mode = Mode.eTerminate;
	}
	
	
	// X軸のシェイク
	private static float GetRandomPosX() {
		return UnityEngine.Random.Range(-Magnitude, Magnitude);
	}
	// Y軸のシェイク
	private static float GetRandomPosY() {
		// The vertical offset is never upward: it stays between -0.02 and 0.
		return UnityEngine.Random.Range(-Magnitude, 0);
	}
	
	// シェイクの位置の列挙
	static private IEnumerable<Vector3> ShakePosGenerator() {
		DateTime next_update = DateTime.Now + ShakeTimeSpan;
		Vector3 ret = new Vector3( GetRandomPosX() , GetRandomPosY() , 0 );
		while( true ) {
			yield return ret;
			
			DateTime now = DateTime.Now;
			// The offset changes only once 30 ms have passed, so between changes each frame gets
			// the same offset.
			if( next_update < now ) {
				Vector3 new_pos = new Vector3( GetRandomPosX() , GetRandomPosY() , 0 );
				while( true ) {
					// Draws again until the new offset is more than a quarter of Magnitude (0.005)
					// away from the old one, so each change can be seen.
					if( Magnitude / (float)4 < ( new_pos - ret ).magnitude ) {
						break;
					}
					new_pos = new Vector3( GetRandomPosX() , GetRandomPosY() , 0 );
				}
				ret = new_pos;
				next_update = now + ShakeTimeSpan;
			}
		}
	}
}

/*
 * Plays the shutter animation and sound for an event, then relies on animation events.
 * AnimationEvent takes the jewel position from the event parameter, resets it and calls the
 * optional callback. CreateEffect spawns the named effect at that position, may start a tutorial,
 * and destroys the shutter.
 */
using UnityEngine;
using System;

// 打上げイベント用シャッター クラス
public class Shutter : MonoBehaviour 
{
    public AudioClip seShutter; 	// SE

    private EventParameter eventParam;
    private Animation 	myAnimation;
    private Action		onEvent;

    private Vector3		effectPos = Vector3.zero;

	private void Awake () {
        myAnimation = animation;
	}

    // アニメーション再生
    public void Play( EventParameter param, Action onEvent_ = null ) {
        this.eventParam = param;

        myAnimation.Play( "Shutter" );

        // SE
        BriterenSoundManager.playSe(seShutter, 1f, 1f, false, 1);

        onEvent = onEvent_;
    }

    public void AnimationEvent( string effectName ) {
        // 座標取得
        if( eventParam != null ) {
            effectPos = eventParam.jewelPos;

            eventParam.Reset();
        }

        // 外部コール
        if( onEvent != null ) {
            onEvent();
        }
    }

    public void CreateEffect( string effectName ) {
        // エフェクト生成
        EffectSpawner.Create( effectName, effectPos );

        // In raid mode the tutorial is skipped; otherwise "t_Accident" starts here until it is
        // finished.
        if (ApplicationDataManager.AppData.IsRaidMode())
        {
        }
        else if (TutorialManager.IsFinish("t_Accident") == false)
        {
            TutorialManager.Instance.StartTutorial("t_Accident", null);
        }

        GameObject.Destroy( this.gameObject );
    }
}

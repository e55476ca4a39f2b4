/*
 * Plays the "evolution" clip on a curtain object and uses clip events to call back into a
 * MonsterController. Init must run after Awake has cached the Animation. It replaces the clip's
 * events with two that fire at one second: StartEffect and a caller-named method. That name can
 * reach the private AnimationEventEvolution or AnimationEventReborn handlers.
 */
using UnityEngine;

public class CurtainAnimation : MonoBehaviour {
	#region private member variables
	//----------------------------------------------------
	private MonsterController mMonsterCtrl;
	private Animation myAnimation;
	//----------------------------------------------------
	#endregion

	#region public member functions
	//----------------------------------------------------
	public float AnimationTime {
		get {
			float playTime = 0.0f;
			if(this.myAnimation != null) {
				playTime = this.myAnimation.clip.length;
			}
			ZDLogger.DebugLog("CurtainAnimation Time: " + playTime, ZDLogger.ELog.eNormal);
			return playTime;
		}
	}
	//----------------------------------------------------
	#endregion
	
	//----------------------------------------------------
	void Awake() {
		this.myAnimation = this.animation;
	}

	public void Init(MonsterController ctrl, string functionName) {
		this.mMonsterCtrl = ctrl;
		if(this.myAnimation != null) {
			// Clearing first stops events added by an earlier Init from piling up on the clip.
			this.myAnimation.clip.events = new AnimationEvent[0];
			AnimationEvent evt = new AnimationEvent();
			evt.time = 1.0f;
			evt.functionName = "StartEffect";
			this.myAnimation.clip.AddEvent(evt);
			
			evt.time = 1.0f;
			evt.functionName = functionName;
			this.myAnimation.clip.AddEvent(evt);
			
			this.myAnimation.Play ("evolution");
		}
		
	}

	public void DestroyObject() {
		if(this.myAnimation != null)
			this.myAnimation.Stop();
		Destroy(this.gameObject);
	}

	// 진화
	private void AnimationEventEvolution() {
		if(this.mMonsterCtrl != null) {
			// Releasing the controller means a repeated event cannot evolve it twice. The reborn
			// handler keeps its reference.
			this.mMonsterCtrl.ChangeModel(false, false);
			this.mMonsterCtrl = null;
		}
	}
	
	// 리본
	private void AnimationEventReborn() {
		if(this.mMonsterCtrl != null) {
			this.mMonsterCtrl.ChangeModel(true, false);
		}
	}
	
	/// <summary>
	/// Nudges the spawned "evo" effect slightly off the position the spawner gave it.
	/// </summary>
	private void StartEffect() {
		GameObject obj = EffectSpawner.Create("evo", this.gameObject);
		if(null != obj) {
			Vector3 pos = obj.transform.localPosition;
			pos.x -= 0.2f;
			pos.y += 0.1f;
			pos.z += 0.05f;
			obj.transform.localPosition = pos;
		}
		
	}
	//----------------------------------------------------
}

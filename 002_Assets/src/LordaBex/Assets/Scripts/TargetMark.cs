/*
 * Shows a target marker. Play moves it to a transform and starts Production, which waits 0.5 s,
 * shrinks the mark from scale 2 to 1, and shows the text. It then pulses their alpha for 2.8 s,
 * restores white, waits 0.5 s and hides both. IsPlay stays true throughout.
 */
using System.Collections;
using UnityEngine;

// 타겟 마크
public class TargetMark : MonoBehaviour {
	private tk2dSprite mark;
	private tk2dSprite textSprite;
	private Transform myTransform;
	private bool isPlay;

	public bool IsPlay {
		get {
			return this.isPlay;
		}
	}

	void Awake() {
		this.myTransform = transform;
		if (this.mark == null) {
			this.mark = this.GetComponent<tk2dSprite>();
		}
		if (this.textSprite == null) {
			// Expects a child named "Target" that carries a tk2dSprite.
			this.textSprite = this.myTransform.Find("Target").GetComponent<tk2dSprite>();
		}
		this.Hide(true);
	}

	public void Hide(bool isHidden) {
		this.mark.Hide(isHidden);
		this.textSprite.Hide(isHidden);
	}

	public void SetPosition(Vector3 pos) {
		// The depth is fixed at -5 whatever the source z is.
		pos.z = -5;
		this.myTransform.position = pos;
	}

	public void Play(Transform trans) {
		this.SetPosition(trans.position);
		this.isPlay = true;
		this.StartCoroutine(this.Production());
	}

	private IEnumerator Production() {
		// 대기.
		yield return new WaitForSeconds(0.5f);

		// 확대.
		this.mark.scale = new Vector3(2,2,2);
		this.mark.Hide(false);
		float scale = 2.0f;
		while (scale > 1.0f) {
			this.mark.scale = Vector3.one * scale;

			// A step of 0.1 per frame gives 2.0, 1.9, and so on, ending after about ten frames.
			scale -= 0.1f;

			yield return null;
		}

		// 타겟 메세지
		this.textSprite.Hide(false);

		Color col = this.mark.color;
		float time = 0;
		while(time <= 2.8f) {
			// PingPong(time, 0.7) rises from 0 to 0.7 and falls back, so alpha goes 1 → 0.3 → 1
			// every 1.4 s, which is two pulses in 2.8 s.
			col.a = 1.0f - Mathf.PingPong(time, 0.7f);
			this.mark.color = col;
			this.textSprite.color = col;

			time += Time.deltaTime;

			yield return null;
		}

		this.mark.color = Color.white;
		this.textSprite.color = Color.white;

		yield return new WaitForSeconds(0.5f);

		this.Hide(true);
		this.isPlay = false;

		yield return null;
	}
}

/*
 * Animates one cloud sprite. After a random delay it appears at originPos.x with a random height
 * between minY and maxY. It then drifts right each LateUpdate with a sine-shaped vertical bob.
 * Once x passes maxX it returns to originPos and reruns Start, which schedules the next
 * appearance. Play and Stop drive this from outside, and isCoroutineDead lets Stop cancel a
 * pending appearance.
 */
using UnityEngine;
using System.Collections;

public class CloudActivity : MonoBehaviour 
{
	public float moveSpeed = 10.0f;
	public float spawnPeriod = 20.0f;
	public float moveFrequency = 10.0f;
	public float waveDepth = 0.005f;
	public float maxY = 0.5f;
	public float minY = 0.45f;
	
	private float maxX = 1.3f;
	public Vector3 originPos = new Vector3(-1.3f, 0.0f, -4.0f);
	public tk2dSprite CloudImg;
	
	private float diffX;
	private float diffY;
	private bool isPlaying = false;
	public bool isUnderCloud = false;
	private bool isCoroutineDead = false;
	
	private void Start ()
	{
		float diff = Random.Range(3.0f, moveSpeed);
		// The per-frame step has no deltaTime factor. For example, a roll of 5 gives 0.005 local
		// units per frame.
		diffX = diff * 0.001f;
		
		// isPlaying is true here only when LateUpdate reruns Start after the cloud crosses maxX.
		// On the engine's first call it is false, so the sprite is just hidden.
		if (isPlaying) {
			if (CloudImg != null)
			{
				float rand = Random.Range(minY, maxY);
				CloudImg.transform.localPosition = new Vector3(originPos.x, rand, originPos.z);
				isPlaying = false;
				StartCoroutine(SwitchPlayOn());
			}
		} else {
			if (CloudImg != null)
				CloudImg.Hide(true);
		}
	}
		
	private void LateUpdate ()
	{
		if (CloudImg != null)
		{
			if (isPlaying) {
				if (CloudImg.transform.localPosition.x > maxX)
				{
					CloudImg.transform.localPosition = originPos;
					Start();
				}
				else
				{
					Vector3 cur = CloudImg.transform.localPosition;
					
					// The offset is added to y every frame, so the bob accumulates. At
					// moveFrequency 10 and x ≈ 0.157, sin ≈ 1, which adds about waveDepth (0.005).
					diffY = Mathf.Sin(cur.x * moveFrequency) * waveDepth;
					CloudImg.transform.localPosition = new Vector3(cur.x+diffX, cur.y+diffY, cur.z);
				}
			}
		}
	}
	
	public void Play()
	{
		isPlaying = false;
		isCoroutineDead = false;
		StartCoroutine(SwitchPlayOn());
	}
	
	public void Stop()
	{
		isPlaying = false;
		// A pending SwitchPlayOn sees this flag after its wait, clears it, and exits without
		// showing the cloud.
		isCoroutineDead = true;
		if (CloudImg != null)
			CloudImg.Hide(true);
	}
	
	public bool IsPlaying()
	{
		return isPlaying;
	}

	public void SetOriginPos()
	{
		CloudImg.transform.localPosition = originPos;
	}

	private IEnumerator SwitchPlayOn()
	{
		// The delay is between 3 seconds and spawnPeriod.
		float initWaitTime = Random.Range (3.0f, spawnPeriod);
		yield return new WaitForSeconds (initWaitTime);
	
		if (isCoroutineDead) {
			isCoroutineDead = false;
			yield break;
		} else {
			isPlaying = true;
			if (CloudImg != null)
				CloudImg.Hide(false);
		}
	}
}

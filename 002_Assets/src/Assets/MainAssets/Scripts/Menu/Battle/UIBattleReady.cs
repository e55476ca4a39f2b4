/*
 * Plays the battle start effect. The child Sprite shows btReady shrinking from scale 5 to 1, waits
 * half a second, then shows btGo shrinking the same way. It waits 0.3 seconds more, hides itself
 * and then runs the optional callback.
 */
using UnityEngine;
using System.Collections;

public class UIBattleReady : MonoBehaviour
{
	private tk2dSprite sprite;

	public delegate void Callback();
	
	private bool isPlay;
	
	void Awake () {
		
		if(sprite == null){
			sprite = transform.Find("Sprite").GetComponent<tk2dSprite>();
			sprite.Hide(true);
		}
	}
	
	// 再生開始
	public void Play(Callback afterProduction = null)
	{
		// Calls made while an effect is running are ignored, and their callback is never run.
		if(!isPlay){
			isPlay = true;
			StartCoroutine(Production(afterProduction));
		}
	}
	
	IEnumerator Production(Callback afterProduction){
		float speed = 0.5f;
		
		if(sprite != null){
			sprite.spriteId = sprite.GetSpriteIdByName("btReady");
			sprite.Hide(false);
		}
		
		float maxScale = 5.0f;
		float scale = maxScale;
		while(scale > 1.0f)
		{
			sprite.scale = Vector3.one * scale;
			scale -= speed;
			yield return null;
		}
		sprite.scale = Vector3.one;
		
		yield return new WaitForSeconds(0.5f);
		
		if(sprite != null){
			sprite.spriteId = sprite.GetSpriteIdByName("btGo");
		}
		
		scale = maxScale;
		while(scale > 1.0f)
		{
			sprite.scale = Vector3.one * scale;
			scale -= speed;
			yield return null;
		}
		sprite.scale = Vector3.one;
				
				
		yield return new WaitForSeconds(0.3f);
		
		if(sprite != null){
			sprite.Hide(true);
		}
		
		// isPlay is cleared before the callback runs, so the callback may start the effect again.
		isPlay = false;
		
		if(afterProduction != null){
			afterProduction();
		}
		
		yield return null;
	}
}

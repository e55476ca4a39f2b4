/*
 * Shows one, two or three coin sprites and plays the matching rank animation; Hide stops the
 * animation, hides every sprite and resets its local position, and Awake starts hidden.
 */
using UnityEngine;

public class MtCoin : MonoBehaviour
{
	public tk2dSprite[] coinSprite;
	private Animation anim;
	private string[] rankup = new string[]{"Coin_S", "Coin_M", "Coin_L"};

	private void Awake ()
	{
		anim = GetComponent<Animation>();
		Hide(true);
	}
	
	public void PlayAnimation(int cnt)
	{
		if(cnt == 0)
		{
			coinSprite[0].Hide(false);
		}
		else if(cnt == 1)
		{
			coinSprite[0].Hide(false);
			coinSprite[1].Hide(false);
		}
		else
		{
			coinSprite[0].Hide(false);
			coinSprite[1].Hide(false);
			coinSprite[2].Hide(false);
		}
		// cnt indexes rankup directly: 0 plays Coin_S, 1 plays Coin_M and 2 plays Coin_L.
		anim.Play(rankup[cnt]);
	}

	public void Hide(bool isHidden)
	{
		if (isHidden) {
			anim.Stop();
		}

		foreach( tk2dSprite @object in coinSprite ){
			if( @object != null )
			{
				@object.Hide( isHidden );
				if (isHidden) {
					@object.gameObject.transform.localPosition = Vector3.zero;
				}
			}
		}
	}
}

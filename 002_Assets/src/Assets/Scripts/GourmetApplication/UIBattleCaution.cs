// The game's own battle caution shown before an emergency mission: Play runs it for playTime seconds of game time, IsPlay tells whether it still runs.
using System.Collections;
using UnityEngine;

public class UIBattleCaution : MonoBehaviour
{
	public float playTime = 2f;

	private bool isPlay = false;

	public bool IsPlay
	{
		get { return isPlay; }
	}

	public void Play()
	{
		StopCoroutine("Production");
		isPlay = true;
		StartCoroutine("Production");
	}

	private IEnumerator Production()
	{
		yield return new WaitForSeconds(playTime);
		isPlay = false;
	}
}

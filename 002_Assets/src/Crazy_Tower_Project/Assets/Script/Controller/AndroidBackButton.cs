/*
 * Watches for the Escape key, which Android reports for its back button, and on a press asks the
 * database helper to check quitting whenever that helper exists.
 */
using UnityEngine;

/// 終了
public class AndroidBackButton : MonoBehaviour
{
	/////////////////////////////////////////////////////////////
	// MonoBehaviour methods
	/////////////////////////////////////////////////////////////
	private void Update()
	{
		//Androidの戻るボタン(KeyCode.Escape)
		if (Input.GetKeyDown(KeyCode.Escape)){
			DoAndroidBackButton();			    
		}
	}
	
	private void DoAndroidBackButton()
	{	
		if (CrazyTowerDatabaseHelper.Instance != null)
		{
			CrazyTowerDatabaseHelper.Instance.CheckQuitApplication();
		}
	}
}

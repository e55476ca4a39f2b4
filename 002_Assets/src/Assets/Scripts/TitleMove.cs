/*
 * Takes the running game back to a bare state and then reloads the first scene. On wake it empties
 * the static data tables and manager lists, releases the loaded asset bundles, and destroys every
 * scene object except a few kept by name or component. Two seconds later it loads scene index 0.
 */
using UnityEngine;

using System;

public class TitleMove : MonoBehaviour {
	public TitleMove() {}
	
	void Awake()
	{
		// Stops only this component's coroutines. Coroutines on other objects end when those
		// objects are destroyed below.
		StopAllCoroutines();
		
		ShopLibrary.Reset();
		AvatarLibrary.Reset();

		// Each table is cleared only when its list exists, because a table that was never loaded
		// can still be null.
		if (EventLibrary.dataList != null) EventLibrary.dataList.Clear();
		if (LanguageLibrary.dataList != null) LanguageLibrary.dataList.Clear();
		if (GenerateFloorLibrary.dataList != null) GenerateFloorLibrary.dataList.Clear();
		if (EnemyLibrary.dataList != null) EnemyLibrary.dataList.Clear();
		if (MissionLibrary.dataList != null) MissionLibrary.dataList.Clear();
		if (PopUpLibrary.dataList != null) PopUpLibrary.dataList.Clear();
		if (SNSFeedLibrary.dataList != null) SNSFeedLibrary.dataList.Clear();
		if (TutorialLibrary.dataList != null) TutorialLibrary.dataList.Clear();
		if (VIPLibrary.dataList != null) VIPLibrary.dataList.Clear();
		if (HelpLibrary.dataList != null) HelpLibrary.dataList.Clear();

    if (MonsterLibrary.dataList != null) MonsterLibrary.dataList.Clear();
    if (MonsterSkillLibrary.dataList != null) MonsterSkillLibrary.dataList.Clear();

    if (PetTowerLibrary.dataList != null) PetTowerLibrary.dataList.Clear();
    if (PetEnemyLibrary.dataList != null) PetEnemyLibrary.dataList.Clear();
    if (PetEnemyBossLibrary.dataList != null) PetEnemyBossLibrary.dataList.Clear();
    if (ShiftUserSkillLibrary.dataList != null) ShiftUserSkillLibrary.dataList.Clear();

		if (MonsterEggLibrary.dataList != null) MonsterEggLibrary.dataList.Clear();

		if (URLSchemeLibrary.dataList != null) URLSchemeLibrary.dataList.Clear();
		if (URLSchemeFwdLibrary.dataList != null) URLSchemeFwdLibrary.dataList.Clear();

    CrazyTowerDatabaseHelper.ResetDatabase();
		
		// These manager lists are cleared with no null check, so they must already exist here.
		FloorManager.FloorDataList.Clear();
		FloorManager.FloorList.Clear();
		
		AvatarManager.AvatarDataList.Clear();
		AvatarManager.AvatarList.Clear();
		
		HelpLibrary.ClearHelpList();
		
		ObjectPoolManager.DeleteAll();
		
		BriterenPatchManager.Instance.DestroyAllAssetBundle(true, true);
		
		foreach (GameObject go in FindObjectsOfType(typeof(GameObject))) {
			if (go.name == "prime[31]") continue;
			FacebookManager keepFacebookManager = go.GetComponent<FacebookManager>();
			if (keepFacebookManager != null) continue;
			GoogleIABManager keepGoogleIABManager = go.GetComponent<GoogleIABManager>();
			if (keepGoogleIABManager != null) continue;
			// This object must survive, because the Invoke below calls LoadTitle on it and
			// destroying it would cancel the reload.
			TitleMove keepTitleMove = go.GetComponent<TitleMove>();
			if (keepTitleMove != null) continue;
			
			if (go.name.Equals("EZAnimator")) continue;
			Destroy(go);
		}
		
		Invoke("LoadTitle", 2.0f);
	}

	void LoadTitle()
	{
  // Index 0 is the first scene in the build list.
  Application.LoadLevel(0);
}
}

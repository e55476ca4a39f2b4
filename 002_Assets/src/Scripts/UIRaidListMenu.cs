/*
 * Lists the raid towers in grade rows and routes taps to tower selection. Init either sets up the
 * tutorial, where only the first tower is tappable and leads to OnTutorial, or shows each tower by
 * its unlock record, wiring its button to the method named in its methodToInvoke. The TowerS1 to
 * TowerOfBabel methods map those names to tower indexes 0 to 12 for OnTowerSelected, which stores
 * the choice in RaidManager and opens the detail panel.
 */
using UnityEngine;

public class UIRaidListMenu : UISubController {
	public SpriteText title;
	public SpriteText[] towerLabels = new SpriteText[4];
	public GameObject[] gradeRoot = new GameObject[4];
	public RaidTowerObject[] towers;
	
	/// <summary>
	/// Logs each missing tower reference without stopping; Init later indexes towers directly.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		if(towers == null) {
			Debug.LogError("Missing: towers");
			return;
		}
		for(int i = 0; i < towers.Length; i++) {
			if(towers[i] == null) {
				Debug.LogError(string.Format("Missing: towers[{0}]", i));
			}
		}
	}
	
	public override void Init () {
		title.Text = LanguageLibrary.GetText("ChoosePrankTargetTitle");
		
		RaidManager manager = RaidManager.Instance;
		
		// One flag per grade row; any row left false is deactivated by the final loop.
		bool[] visibles = new bool[] { true, true, true, true };

		if(manager.IsTutorial()) {
			UIController.Instance.HideCloseButton(true);
			for(int i = 1; i < visibles.Length; i++) {
				visibles[i] = false;
			}
			// Assumes at least four towers; tower 0 goes to OnTutorial and the other three are
			// greyed to half brightness with their buttons switched off.
			for(int i = 0; i < 4; i++) {
				RaidTowerObject tower = towers[i];
				tower.clearIcon.active = false;
				tower.SetActiveContinueIcon(false);
				if(i == 0) {
					tower.button.button.scriptWithMethodToInvoke = this;
					tower.button.button.methodToInvoke = "OnTutorial";
				} else {
					foreach(CustomSprite sprite in tower.button.sprites) {
						sprite.color = new Color(0.5f, 0.5f, 0.5f);
					}
					tower.button.button.gameObject.active = false;
				}
			}
			// t_Raid02, pointing at the first tower, starts only when t_Raid01 completes.
			TutorialManager.Instance.StartTutorial("t_Raid01", null, false, delegate () {
				TutorialManager.Instance.StartTutorial("t_Raid02", towers[0].gameObject, false, null);
			});
			TutorialManager.Instance.WhenPopupClose = delegate () {
				InputManipulation.LockScroll();
			};
		} else {
			Constants.ERaidTowerGrade newGrade = manager.CheckTowerUnlock();
			// Announces a newly unlocked grade, except the lowest grade.
			if(newGrade != Constants.ERaidTowerGrade.eNone
			&& newGrade != Constants.ERaidTowerGrade.eLow) {
				UIController.Instance.CallPopUp("RaidNewTower", this);
			}
			foreach(RaidTowerObject tower in towers) {
				if(tower != null) {
					RaidTowerGlobalRecord record = manager.GetGlobalRecord(tower.index);
					PetTowerData data = PetTowerLibrary.GetData(tower.towerId);
					if(record.unlocked) {
						if(!gradeRoot[data.GradeValue].active) {
							gradeRoot[data.GradeValue].SetActiveRecursively(true);
						}
						if(tower.clearIcon != null) { tower.clearIcon.active = record.cleared; }

						foreach(CustomSprite sprite in tower.button.sprites) {
							sprite.color = Color.white;
						}
						tower.button.button.gameObject.active = true;
						tower.button.button.scriptWithMethodToInvoke = this;
						tower.button.button.methodToInvoke = tower.methodToInvoke;
						if(record.HasContinue()) {
							tower.SetActiveContinueIcon(true);
							tower.SetContinueIconLabel(record.GetNextFloor().ToString());
						} else {
							tower.SetActiveContinueIcon(false);
						}
					} else {
						// One locked tower is enough to mark its whole grade hidden, so the final
						// loop deactivates that grade's root even if an unlocked tower in it
						// switched it on above.
						visibles[data.GradeValue] = false;
						tower.gameObject.SetActiveRecursively(false);
					}
				}
			}
		}
		
		for(int i = 0; i < visibles.Length; i++) {
			// Example: if TowerFloorNumMax[0] were 10, row 0 would read "10F " followed by the
			// TowerName1 text.
			towerLabels[i].Text = Constants.Raid.TowerFloorNumMax[i] + "F " + LanguageLibrary.GetText(string.Format("TowerName{0}", i + 1));
			if(!visibles[i]) {
				gradeRoot[i].SetActiveRecursively(false);
			}
		}
		UIMenuBar.Instance.HideButton(true);
	}
	
	void Update() {
	}

	void OnEnable() {
	}
	
	void OnDisable() {
	}
	
	private void OpenDetailMenu() {
		UIController.Instance.CallMenu("RaidDetailPanel");
	}
	
	private void OnTowerSelected(int towerIndex) {
		RaidManager.Instance.SetTowerInfo(towerIndex);
		OpenDetailMenu();
	}
	
	/// <summary>
	/// A tap before the monster model has loaded is ignored and the tutorial keeps running.
	/// </summary>
	private void OnTutorial() {
		if(!RaidManager.Instance.Monster.IsModelLoad) { return; }
		TutorialManager.Instance.EndTutorial();
		RaidManager.Instance.SetTutorialTowerInfo();
		OpenDetailMenu();
	}

	private void TowerS1() { OnTowerSelected(0); }
	private void TowerS2() { OnTowerSelected(1); }
	private void TowerS3() { OnTowerSelected(2); }
	private void TowerS4() { OnTowerSelected(3); }
	private void TowerM1() { OnTowerSelected(4); }
	private void TowerM2() { OnTowerSelected(5); }
	private void TowerM3() { OnTowerSelected(6); }
	private void TowerM4() { OnTowerSelected(7); }
	private void TowerL1() { OnTowerSelected(8); }
	private void TowerL2() { OnTowerSelected(9); }
	private void TowerL3() { OnTowerSelected(10); }
	private void TowerL4() { OnTowerSelected(11); }
	private void TowerOfBabel() { OnTowerSelected(12); }

	/// <summary>
	/// Closing returns to feeding mode for the raid's floor with the raid monster.
	/// </summary>
	public override void Close() {
		UIController.Instance.FeedingMode(RaidManager.Instance.FloorId, null, RaidManager.Instance.Monster);
	}
}

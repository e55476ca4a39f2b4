/*
 * Shows a per-ability mushroom tally (frame, icon sprites and number labels) and a button under
 * which flying mushroom objects are parented, and animates both. Callers run InitSetting to reset
 * counts, flags and the shake timer, then feed the display through UpdateCount and AddMushroom.
 * The list of added mushrooms drives the idle shaking in Update, the Moving check and the wait in
 * CloseProduction. Show slides the button in or out over 0.2 seconds and calls the given callback
 * once the slide is done. The self field keeps the first instance to run Awake; later instances
 * leave it unchanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class UIMushroomCounter : Layout2D {
	public static UIMushroomCounter self; 
	public static UIMushroomCounter Instance { get  { return self;  } }
	public tk2dSprite frame;
	public tk2dSprite[] mushrooms;
	public SpriteText[] numbers;
	public UIButton button;
	/// <summary>
	/// Vertical slide distance of the button in its parent's local space, used by both
	/// OpenProduction and CloseProduction.
	/// </summary>
	private static float ProductionDistance = 1f;
	private float shakeInterval;
	/// <summary>
	/// One entry per ability type, true while that type's icon bounce from Production is running,
	/// so a repeated UpdateCount does not start a second bounce on the same sprite.
	/// </summary>
	private bool[] flag = new bool[(int)Constants.EAbilityType.eMax]; 
	private List<KinokoItemController> mushroomList = new List<KinokoItemController>();

	protected override void Awake() {
		if(self == null) { self = this; }
		base.Awake();
	}
	
	void Start () {
	}

	/// <summary>
	/// Every 5 to 15 seconds, with the delay picked fresh by ResetShake, one randomly chosen added
	/// mushroom shakes; the timer only counts down while the list is non-empty.
	/// </summary>
	void Update () {
		int count = mushroomList.Count;
		if(0 < count) {
			shakeInterval -= Time.deltaTime;
			if(shakeInterval.Le(0)) {
				int index = UnityEngine.Random.Range(0, count);
				mushroomList[index].Shake();
				ResetShake();
			}
		}
	}
	
	public void Hide(bool isHidden) {
		HideFrame(isHidden);
		button.Hide(isHidden);
		foreach(KinokoItemController mushroom in mushroomList) {
			if(mushroom == null) { continue; }
			mushroom.Hide(isHidden);
		}
	}

	public void Show(bool isShown, Action whenEnd) {
		if(isShown) {
			StartCoroutine(OpenProduction(whenEnd));
		} else {
			StartCoroutine(CloseProduction(whenEnd));
		}
	}

	public void HideFrame(bool isHidden) {
		if(frame != null) { frame.Hide(isHidden); }
		foreach(tk2dSprite mushroom in mushrooms) {
			mushroom.Hide(isHidden);
		}
		foreach(SpriteText number in numbers) {
			number.Hide(isHidden);
		}
	}

	public void ShowFrameOnly() {
		button.Hide(true);
		foreach(KinokoItemController mushroom in mushroomList) {
			if(mushroom == null) { continue; }
			mushroom.Hide(true);
		}
		HideFrame(false);
	}
	
	/// <summary>
	/// Resets the display for a new run: labels read 0, widgets are shown, the button ignores
	/// input, no mushroom objects remain, no bounce flags are set and a new shake delay is drawn.
	/// </summary>
	public void InitSetting(Camera cam) {
		foreach(SpriteText number in numbers) {
			number.Text = "0";
		}

		SetPoint(cam);
		SetScale();
		Hide(false);
		this.button.controlIsEnabled = false;
		ClearMushroomObjects();
		for(int i = 0; i < flag.Length; i++) {
			flag[i] = false;
		}
		ResetShake();
	}

	private void ResetShake() {
		shakeInterval = UnityEngine.Random.Range(5f, 15f);
	}

	public void ChangeMushroomGrade (Constants.ERaidTowerGrade grade) {
		for(int i = 0; i < (int)Constants.EAbilityType.eMax; i++) {
			mushrooms[i].spriteId = mushrooms[i].GetSpriteIdByName(RaidManager.GetKinokoName((Constants.EAbilityType)i, grade));
		}
	}

	public void UpdateCount(Constants.EAbilityType type, int count) {
		numbers[(int)type].Text = count.ToString();
		StartCoroutine(Production(type));
	}

	/// <summary>
	/// Lifts the type's icon 0.001 units per frame until it is 0.02 above where it started, about
	/// 20 frames, then snaps it back to the starting position and clears the flag.
	/// </summary>
	private IEnumerator Production(Constants.EAbilityType type) {
		if(flag[(int)type] == false) {
			flag[(int)type] = true;
			float move = 0.001f;
			float up   = 0.02f;
			Transform trans = mushrooms[(int)type].transform; 
			Vector3 init_pos = trans.localPosition;
			Vector3 pos = Vector3.zero;
			float limit = init_pos.y + up;
			while(trans.localPosition.y < limit) {
				pos = trans.localPosition;
				pos.y += move;
				trans.localPosition = pos;
				yield return null;
			}
			while(trans.localPosition.y <= init_pos.y) {
				pos = trans.localPosition;
				pos.y -= move;
				trans.localPosition = pos;
				yield return null;
			}
			trans.localPosition = init_pos;
			flag[(int)type] = false;
		}
		yield return null;
	}

	/// <summary>
	/// Reparents the mushroom under the button at unit scale and passes on the world-space target
	/// converted into the button's local space, so the target is expressed relative to the button.
	/// </summary>
	public void AddMushroom(KinokoItemController mushroom, Vector3 targetPos) {
		mushroom.transform.parent = button.gameObject.transform;
		mushroom.transform.localScale = Vector3.one;
		mushroom.SetTargetPosition(button.transform.InverseTransformPoint(targetPos));
		mushroomList.Add(mushroom);
	}

	public void ClearMushroomObjects() {
		foreach(KinokoItemController mushroomObject in mushroomList) {
			if(mushroomObject == null) { continue; }
			Destroy(mushroomObject.gameObject);
		}
		mushroomList.Clear();
	}

	public void SlideMushroom() {
		foreach(KinokoItemController mushroomObject in mushroomList) {
			if(mushroomObject == null) { continue; }
			mushroomObject.Slide();
		}
	}

	/// <summary>
	/// Only the most recently added mushroom is checked; an empty list gives false.
	/// </summary>
	public bool Moving() {
		int count = mushroomList.Count;
		if(count == 0) { return false; }
		KinokoItemController mushroom = mushroomList[count - 1];
		return mushroom.Moving();
	}

	/// <summary>
	/// With ProductionDistance 1, y is 1 when tl.Value is 0, about 0.29 at 0.5 and 0 at 1; it is
	/// then set to exactly 0 before whenEnd runs. The yield comes before tl.Update, so the first
	/// frame uses the starting value.
	/// </summary>
	private IEnumerator OpenProduction(Action whenEnd) {
		Transform trans = button.transform;
		Vector3 pos = trans.localPosition;
		Hide(false);
		float production_time = 0.2f;
		TimeLerp tl = new TimeLerp();
		tl.Set(production_time);
		while(false == tl.IsEnd()) {
			pos.y = ProductionDistance - Mathf.Sin(tl.Value * Mathf.PI / 2) * ProductionDistance;
			trans.localPosition = pos;
			yield return null;
			tl.Update(Time.deltaTime);
		}
		pos.y = 0;
		trans.localPosition = pos;
		if(whenEnd != null) {
            whenEnd();
        }
	}

	/// <summary>
	/// Waits until the last added mushroom has stopped moving, then drives y by ProductionDistance
	/// minus the cosine term, which is 0 when tl.Value is 0, and finally places the button at minus
	/// ProductionDistance before whenEnd runs.
	/// </summary>
	private IEnumerator CloseProduction(Action whenEnd) {
		while(Moving()) {
			yield return null;
		}
		Transform trans = button.transform;
		Vector3 pos = trans.localPosition;
		float production_time = 0.2f;
		TimeLerp tl = new TimeLerp();
		tl.Set(production_time);
		while(false == tl.IsEnd()) {
			pos.y = ProductionDistance - Mathf.Cos(tl.Value * Mathf.PI / 2) * ProductionDistance;
			trans.localPosition = pos;
			yield return null;
			tl.Update(Time.deltaTime);
		}
		pos.y = -ProductionDistance;
		trans.localPosition = pos;
		if(whenEnd != null) {
            whenEnd();
        }
	}
}

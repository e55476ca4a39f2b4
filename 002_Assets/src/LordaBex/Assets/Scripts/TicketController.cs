/*
 * Flies a collected ticket along a parabola and credits it on arrival. InitSetting picks one of
 * four sprites by type and places the ticket. It aims at a random x in [-0.7, -0.3], one unit
 * below the start, and fits y = ax² + bx + c with a = -3 through both points. Update steps x
 * toward the target at 0.5 per second. Once x reaches the target, it adds the ticket to
 * BattleController and destroys the object.
 */
using UnityEngine;
using System;

public class TicketController : MonoBehaviour {

	private tk2dSprite ticket;
	private Transform myTransform;
	private int mType;
	private string[] ticket_name = {"ticket_bronze", "ticket_silver", "ticket_gold", "ticket_platina"};
	private Vector3 target = new Vector3(0, 0, 0);
	private float a = 1, b, c;

	private bool isSetting;
	
	void Awake() {
		this.myTransform = transform;
		if(this.ticket == null)
			this.ticket = GetComponent<tk2dSprite>();
	}
	
	public void InitSetting(int type, Vector3 pos) {
		// Type must be 0–3 to index ticket_name.
		this.ticket.spriteId = this.ticket.GetSpriteIdByName(this.ticket_name[type]);
		this.mType = type;
		pos.z--;
		this.myTransform.position = pos;

		float tx = UnityEngine.Random.Range(-0.7f, -0.3f);
		Vector3 p1 = this.myTransform.position;
		this.target = new Vector3(tx, (p1.y - 1f), 0);
		Vector3 p2 = this.target;
		this.a = -3f;
		// Subtracting the two curve equations gives b; start x must differ from target x. Example:
		// start (1, 0), target (-0.5, -1) gives b = (1 + 3 - 0.75) / 1.5 ≈ 2.167 and c ≈ 0.833,
		// and at x = -0.5 that yields y = -1.
		this.b = ((p1.y - p2.y) - (this.a * p1.x * p1.x) + (this.a * p2.x * p2.x)) / (p1.x - p2.x);
		this.c = p1.y - (this.a * p1.x * p1.x) - (this.b * p1.x);

		this.isSetting = true;
	}

	void Update() {
		if(this.isSetting) {
			float speed = 0.5f;
			
			Vector3 p1 = this.myTransform.position;
			Vector3 p2 = this.target;
			
			// Y is taken from x before x is stepped, so the height lags one frame behind.
			p1.y = this.func(p1.x, this.a, this.b, this.c);				
			p1.x = Mathf.MoveTowards(p1.x, p2.x, (speed * Time.deltaTime));
			
			this.myTransform.position = p1;
			// Arrival is tested as x at or below the target, which fits travel toward smaller x.
			if(p1.x <= p2.x) {
				this.DestroyObject();
			}
		}
	}

	private float func(float x, float a, float b, float c) {
		return (a * x * x + b * x + c);
	}
	
	private void DestroyObject() {
		BattleController.Instance.AddTicket(this.mType);
		DestroyImmediate(this.gameObject);
	}
}

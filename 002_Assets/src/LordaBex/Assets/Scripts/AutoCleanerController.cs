/*
 * Drives an automatic cleaner with a limited number of cleaning charges. SetTarget queues
 * MonsterFeces targets, and each frame the cleaner eases toward the first one, clamped to x ≥ -0.5
 * and y ≤ 0.23. When its box collider touches a MonsterFecesCollider while charges remain, it
 * drops the matching queue entry, sends that feces to the toilet transform and spends one charge.
 * Once the queue is empty it disables the collider and eases back to a rest point. Every change to
 * the charge count is written through CrazyTowerDatabaseHelper when floorSeq is positive.
 */
using UnityEngine;
using System.Collections;

public class AutoCleanerController : MonoBehaviour {
	#region private member variables
	//----------------------------------------------------------------------
	private int mCleaningCount;

	private Transform myTransform;
	private BoxCollider mBoxCollider;

	/// <summary>
	/// Queue of MonsterFeces targets. Index 0 is the one being chased, and SetTarget keeps entries
	/// unique by Place.
	/// </summary>
	private ArrayList mTargetList = new ArrayList();
	//----------------------------------------------------------------------
	#endregion

	#region public member variables
	//----------------------------------------------------------------------
	public Transform toilet;
	public int floorSeq;

	/// <summary>
	/// Upper bound for the charge count.
	/// </summary>
	private readonly int CLEAING_MAX = 999;

	/// <summary>
	/// Stays true while the cleaner is away from rest, so Update keeps moving it back after the
	/// queue empties.
	/// </summary>
	private bool isMove;
	//----------------------------------------------------------------------
	#endregion

	#region private member functions
	public int CleaningCount {
		get {
			return this.mCleaningCount;
		}
		set {
			this.mCleaningCount = value;
			// Clamps instead of rejecting: setting 1200 stores 999.
			if(this.mCleaningCount > this.CLEAING_MAX)
				this.mCleaningCount = this.CLEAING_MAX;
			
			if(this.floorSeq > 0)
				CrazyTowerDatabaseHelper.Instance.UpdateAutoCleanerCount(this.floorSeq, this.mCleaningCount);	
		}
	}
	//----------------------------------------------------------------------

	public bool AddCleaningCount(int value) {
		int total = this.mCleaningCount + value;
		// Unlike the setter, this rejects the whole addition: with 990 stored, adding 20 gives
		// 1010, so it returns false and the count is unchanged.
		if(total > this.CLEAING_MAX)
			return false;

		this.mCleaningCount += value;
		if(this.floorSeq > 0)
			CrazyTowerDatabaseHelper.Instance.UpdateAutoCleanerCount(this.floorSeq, this.mCleaningCount);
		return true;
	}
	//----------------------------------------------------------------------
	#endregion

	#region monobehaviour functions
	//----------------------------------------------------------------------
	void Awake() {
		this.myTransform = transform;
		this.mBoxCollider = this.collider as BoxCollider;
	}

	void Update() {
		if(this.mTargetList.Count > 0) {
			this.isMove = true;
			if(this.mBoxCollider != null)
				this.mBoxCollider.enabled = true;
				
			// Only the head of the queue is chased. A null head is dropped, at most one per frame.
			MonsterFeces feces = (MonsterFeces)this.mTargetList[0]; 
			if(feces != null) {
				Transform target = feces.transform;
				if(target != null) {
					Vector3 tpos = target.localPosition;
					
					Vector3 pos = this.myTransform.localPosition;
					// Each frame covers a deltaTime fraction of the remaining distance, so the
					// approach slows and never lands exactly on the target. Arrival is detected by
					// the trigger instead.
					pos = Vector3.Lerp(pos, tpos, 1f * Time.deltaTime);
					if(pos.x < -0.5f) {
						pos.x = -0.5f;
					}
					if(pos.y > 0.23f) {
						pos.y = 0.23f;
					}
					this.myTransform.localPosition = pos;
				}
				else
					this.mTargetList.RemoveAt(0);
			}
			else
				this.mTargetList.RemoveAt(0);
		}
		else if(this.isMove) {
			if(this.mBoxCollider != null)
				this.mBoxCollider.enabled = false;

			Vector3 tpos = new Vector3(0.9f, 0.1f, -1f);
			Vector3 pos = this.myTransform.localPosition;
			pos = Vector3.Lerp(pos, tpos, 1f * Time.deltaTime);
			this.myTransform.localPosition = pos;
			// The return ends once x is within 0.05 of the rest x of 0.9.
			if(pos.x > tpos.x-0.05f) {
				this.isMove = false;
			}
		}
	}
	
	void OnTriggerEnter(Collider other) {
		// 청소기가 가동 중인지.
		if(other != null && this.mCleaningCount > 0) {
			MonsterFecesCollider collider = other.GetComponent<MonsterFecesCollider>();
			if(collider != null) {
				// A touched feces that is not queued (index -1) is still cleaned and still costs a
				// charge.
				int index = this.SearchTarget(collider.ParentScript.Place);
				if(index >= 0) 
					this.mTargetList.RemoveAt(index);
					
				collider.Cleaning(this.toilet);
				--this.mCleaningCount;
				
				// With no charges left, pending targets are dropped and the collider is turned
				// off, so nothing more gets cleaned.
				if(this.mCleaningCount <= 0) {
					this.mTargetList.Clear();
					if(this.mBoxCollider != null)
						this.mBoxCollider.enabled = false;
				}
				
				// 즉시 DB에 반영
				if(this.floorSeq > 0)
					CrazyTowerDatabaseHelper.Instance.UpdateAutoCleanerCount(this.floorSeq, this.mCleaningCount);
			}
		}
	}

	//----------------------------------------------------------------------
	#endregion

	//----------------------------------------------------------------------
	private int SearchTarget(int place) {
		for(int i=0,end=this.mTargetList.Count; i<end; ++i) {
			MonsterFeces feces = (MonsterFeces)this.mTargetList[i];
			if(feces != null && feces.Place == place) {
				return i;
			}
		}
		return -1;
	}

	public void SetTarget(MonsterFeces target) {
		if(target == null)
			return;
		
		if(this.mCleaningCount <= 0)
			return;
		
		// Prevents two queued entries with the same Place.
		if(this.SearchTarget(target.Place) < 0) {
			this.mTargetList.Add(target);
		}
	}

	/// <summary>
	/// Instantly removes min(charges, queued) targets from the front, destroying each object and
	/// spending one charge per target. It then snaps near rest and returns how many were removed.
	/// Example: 5 charges with 3 queued destroys 3, leaves 2 charges and returns 3.
	/// </summary>
	public int SuspendCleaning() {
		int call = 0;
		if(this.mCleaningCount > 0) {
			int count = this.mCleaningCount;
			if((this.mTargetList.Count - this.mCleaningCount) < 0)
				count = this.mTargetList.Count;
				
			for(int i=0; i<count; i++) {
				MonsterFeces feces = (MonsterFeces)this.mTargetList[0];
				if(feces != null)
					GameObject.Destroy(feces.gameObject);
				this.mTargetList.RemoveAt(0);

				--this.mCleaningCount;
			}
			
			if(this.floorSeq > 0)
				CrazyTowerDatabaseHelper.Instance.UpdateAutoCleanerCount(this.floorSeq, this.mCleaningCount);
			
			if(this.mBoxCollider != null)
				this.mBoxCollider.enabled = false;
			this.myTransform.localPosition = new Vector3(0.8f, 0.1f, -1f);
			
			call = count;
		}
		return call;
	}

	/// <summary>
	/// Clears the queue but leaves the charge count and the database untouched.
	/// </summary>
	public void Reset() {
		this.mTargetList.Clear();
		
		if(this.mBoxCollider != null)
				this.mBoxCollider.enabled = false;
	}

	//----------------------------------------------------------------------
}

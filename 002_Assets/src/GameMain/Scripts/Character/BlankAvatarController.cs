/*
 * Slides this object in local space toward the floor's right edge plus 0.2, at the avatar speed
 * fetched in Start, and destroys the object when it arrives.
 */
using UnityEngine;

public class BlankAvatarController : MonoBehaviour {
	private Transform myTransform;
	
	private bool isMove = false;
	private float moveSpeed = 0;

	private void Awake() {
		myTransform = transform;
	}
	
	// Use this for initialization
	private void Start () {
		moveSpeed = GameParameter.AvatarSpeed(1, true);
		isMove = true;
	}
	
	// Update is called once per frame
	private void Update () {
		if(isMove){
			float _moveSpeed= moveSpeed;

			Vector3 position = myTransform.localPosition;
			float endPointX = (FloorManager.FloorWidth / 2f) + 0.2f;
			position.x = Mathf.MoveTowards(position.x, endPointX, _moveSpeed * Time.deltaTime);
			// MoveTowards never overshoots, so this holds on the exact frame the target is
			// reached; returning skips writing to the destroyed transform.
			if(position.x >= endPointX){
				DestroyImmediate(gameObject);
				
				return;
			}
			
			myTransform.localPosition = position;
		}
	}
}

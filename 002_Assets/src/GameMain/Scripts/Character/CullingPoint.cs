/*
 * Records, through Unity's visibility callbacks, whether this object's renderer is seen by any
 * camera, for others to poll through IsVisible.
 */
using UnityEngine;

public class CullingPoint : MonoBehaviour {
	private bool isVisible = false;
	
	public bool IsVisible(){
		return isVisible;
	}
	
    // =====================================
    // ã¤ãã³ããæ»ãã¸ã§ã¯ã
    // =====================================

	private void OnBecameVisible() {
		isVisible = true;
	}
	
	private void OnBecameInvisible() {
		isVisible = false;
	}
}

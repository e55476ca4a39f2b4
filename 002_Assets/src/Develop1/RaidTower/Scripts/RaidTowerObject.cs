/*
 * Component for one selectable tower. It keeps the tower's id, index, clear icon and button. It
 * shows, hides or labels the continue icon, which is hidden from Awake onward.
 */
using UnityEngine;


public class RaidTowerObject : MonoBehaviour
{
    public GameObject clearIcon;
	public RaidContinueIcon continueIcon;
	public UISpriteGroupButton button;

    public string towerId;

    public int index;


	public string methodToInvoke {
		get {
			// The value is the object's name, so renaming the GameObject changes it.
			return gameObject.name;
		}
	}


	void Awake() {
		if( continueIcon == null ) {
			Debug.LogError( "Missing: continueIcon. (name=" + gameObject.name + ")" );
		}
		if( button == null ) {
			// Falls back to a button on the same object when none is assigned in the inspector.
			button = gameObject.GetComponent<UISpriteGroupButton>();
		}

		SetActiveContinueIcon( false );
	}

	public void SetActiveContinueIcon( bool active ) {
		if( continueIcon == null ) {
			return;
		}
		continueIcon.gameObject.SetActiveRecursively( active );
	}

	public void SetContinueIconLabel( string text ) {
		if( continueIcon == null ) {
			return;
		}
		continueIcon.label.Text = text;
	}

}

// Stand-in for EZ GUI's UIManager: locks and unlocks all control input; touches come through each control's OnInput/Tap.
using UnityEngine;

public class UIManager : MonoBehaviour
{
	static bool locked;

	public static bool InputLocked
	{
		get { return locked; }
	}

	public void LockInput()
	{
		locked = true;
	}

	public void UnlockInput()
	{
		locked = false;
	}

	void OnDestroy()
	{
		locked = false;
	}
}

// The popup of an SNS post: FinCommunication ends the post and shows its result through the game's popup.
using UnityEngine;

public class BriterenSNSPopUp : MonoBehaviour
{
	public enum ResultType
	{
		PostFailed,
	}

	private UIPopUpMenu popup;

	public void FinCommunication(ResultType result)
	{
		if (result == ResultType.PostFailed)
		{
			popup = UIController.Instance.CallPopUp("SNSFeedFailed", this);
		}
	}

	public void TapPopUpNextButton()
	{
		popup.Call();
	}

	public void TapPopUpCloseButton()
	{
		popup.Call();
	}
}

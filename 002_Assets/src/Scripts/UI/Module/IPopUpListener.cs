// The game's own popup listener: what UIPopUpMenu calls (by Invoke) on the script that opened it.
public interface IPopUpListener
{
	void TapPopUpNextButton();
	void TapPopUpBackButton();
	void TapPopUpCloseButton();
}

// The game's own popup kind, passed as the popup number.
public static class PopupType
{
	public const int YES_NO = 1;
}

// The game's own avatar facing; also the int direction that SetDirection takes.
public enum EAvatarDirection
{
	eLeft,
	eRight,
}

// The game's own sound bus number for BriterenSoundManager.playSe; the other callers pass 1.
public static class SeDuckBus
{
	public const int IDDuck = 1;
}

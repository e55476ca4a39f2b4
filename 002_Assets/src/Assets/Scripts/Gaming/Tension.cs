// The game's own avatar tension levels (AvatarData.Tension: 1 normal at start, 3 crazy).
public enum Tension
{
	Low,
	Normal,
	High,
	Crazy,
}

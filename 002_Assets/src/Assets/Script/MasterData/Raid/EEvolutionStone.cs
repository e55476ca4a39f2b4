// The game's own evolution stone (sweets) reward; values 1-12 are the stone ids (green, yellow, blue, red x small, middle, large), so (EEvolutionStone)id works.
public enum EEvolutionStone
{
	eNone,
}

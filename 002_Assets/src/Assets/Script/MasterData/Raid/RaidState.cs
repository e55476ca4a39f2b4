// The game's own raid floor battle state (RaidBattleWork.state).
public enum RaidState
{
	None,
	Ready,
	Fight,
	GameOver,
	Lose,
	FloorClear,
	TowerClear,
	Return,
}

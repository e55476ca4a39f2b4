// The game's own raid monster state (MonsterWork.state).
public enum MonsterState
{
	None,
	Wait,
	Attack,
	Spell,
	Dead,
}

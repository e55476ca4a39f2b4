// The game's own raid enemy states.
public enum RaidEnemyState
{
	None,
	VisitWait,
	Visit,
	Wait,
	Move,
	Attack,
	Dead,
	Terminate,
}

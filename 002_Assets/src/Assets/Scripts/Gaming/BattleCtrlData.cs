// The game's own battle attack states, kept as an int in AvatarController.btState.
public static class BattleCtrlData
{
	public enum AttackState
	{
		Ready,
		AttackStart,
	}
}

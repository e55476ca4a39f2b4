// The answer a system dialog hands back to BriterenPatchManager's dialog callback.
public static class BriterenBattle
{
	public enum CallBackType
	{
		SYSTEM_OK,
	}
}

// The game's own force-field kinds, passed to BulletSpawner.Create (which does not read them).
public static class SpecialAreaConst
{
	public enum eForceFieldProperty
	{
		ePunish,
	}

	public enum eForceFieldEmployer
	{
		eBad,
	}
}

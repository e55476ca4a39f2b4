// DamageSignal の攻撃者・ダメージ種別・範囲
public enum ActorType
{
	/// <summary>
	/// Each enum has one member, so its default value 0 is that member.
	/// </summary>
	Monster,
}

public enum DamageType
{
	Normal,
}

public enum RangeType
{
	Single1,
}

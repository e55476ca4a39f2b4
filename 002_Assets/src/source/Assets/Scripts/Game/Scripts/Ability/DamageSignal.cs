// ==================================================
/// <summary>
/// ダメージをどれくらい受けたのかをデータを保管しておくためのクラス
/// Pu・Mu他。
/// </summary>
// ==================================================
public class DamageSignal
{
	/// <summary>
	/// Set by Use and cleared by Unuse. Initialize does not touch it, so resetting the data and
	/// marking the object free are separate steps.
	/// </summary>
	public bool inUse;
	public ActorType attacker;
	public DamageType damageType;
	public RangeType rangeType;
	public Constants.EAbilityType abilityType;	// 20150602 update added
	public bool isCritical;
	public float volume;
	public float lifeSteal;
	public bool hitEffect;
	public float abilityBonus;

	/// <summary>
	/// データの初期化を行う。
	/// </summary>
	public	void Initialize()
	{
		// Covers every field except inUse; hitEffect defaults to on, while volume, lifeSteal and
		// abilityBonus start at zero.
		this.attacker = ActorType.Monster;
		this.damageType = DamageType.Normal;
		this.rangeType = RangeType.Single1;
		this.abilityType = Constants.EAbilityType.NumMax;	// 20150602 update added
		this.isCritical = false;
		this.volume = 0.0f;
		this.lifeSteal = 0.0f;
		this.hitEffect = true;
		this.abilityBonus = 0.0f;
	}

	/// <summary>
	/// このオブジェクトを使用中にする。
	/// </summary>
	public	void Use()
	{
		this.inUse = true;
	}

	/// <summary>
	/// このオブジェクトを未使用にする。
	/// </summary>
	public	void Unuse()
	{
		this.inUse = false;
	}
}

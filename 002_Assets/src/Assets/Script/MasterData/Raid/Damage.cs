// レイドでモンスターが与えるダメージ
public class Damage
{
	/// <summary>
	/// Amount DamageEnemy subtracts from the enemy's life, after its own scaling.
	/// </summary>
	public float volume;
	public bool isCritical;
}

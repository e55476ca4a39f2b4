/*
 * Plays one hit particle effect on a pooled object. InitSetting arms it, the next Update picks and
 * starts an emitter, and later Updates wait for that emitter to stop emitting before returning the
 * object to ObjectPoolManager. OnDisable clears the state, so each reuse needs a fresh InitSetting
 * call.
 */
using UnityEngine;

public class HitEffectController : MonoBehaviour
{
	public ParticleEmitter	hitEffect;
	public ParticleEmitter	criticalEffect;
	public ParticleEmitter	raidHitEffect;

	private ParticleEmitter effect;
	private bool isSetup = false;

	private State	state;
	private bool	isCritical;
	private bool	isRaid;

	private Constants.EAbilityType	abilityColor = Constants.EAbilityType.NumMax;

	/// <summary>
	/// Indexed by the ability type's integer value, so that value must fall within these five
	/// entries.
	/// </summary>
	private static readonly EffectColor[]	effectColor = {
		new EffectColor(new Color(82.0f/255.0f,  255.0f/255.0f, 106.0f/255.0f)),	// Pu
		new EffectColor(new Color(255.0f/255.0f, 239.0f/255.0f,  34.0f/255.0f)),	// Mu
		new EffectColor(new Color( 34.0f/255.0f, 140.0f/255.0f, 255.0f/255.0f)),	// Le
		new EffectColor(new Color(255.0f/255.0f,  98.0f/255.0f,  86.0f/255.0f)),	// Play
		new EffectColor(new Color(1.0f,           1.0f,          1.0f))	// 白
	};

	enum State {
		Init,
		Emit,
	}

	void Awake ()
	{

	}

	void Update()
	{
		if (this.isSetup)
		{
			switch(this.state)
			{
				case State.Init:
					// Critical takes priority over raid, and raid takes priority over a normal
					// hit.
					if(this.isCritical)
					{
						this.effect = this.criticalEffect;
					}
					else if(isRaid)
					{
						this.effect = this.raidHitEffect;
					}
					else
					{
						this.effect = this.hitEffect;
					}
					this.effect.gameObject.active = true;
					
					HitEffect effect = this.effect.gameObject.GetComponent<HitEffect>();
					if(effect != null)
					{
						// isRaid is passed on to SetColor as well as choosing the emitter.
						effect.SetColor(HitEffectController.effectColor[(int)this.abilityColor], this.isRaid);
						effect.Emit();
					}
					
					this.state = State.Emit;
					break;
					
				case State.Emit:
					// effect.emit is polled each frame; once it turns false the object goes back
					// to the pool.
					if((this.effect != null) && (!this.effect.emit))
					{
						ObjectPoolManager.DestroyPooled(this.gameObject, false);
					}
					break;
			}
		}
	}
	
	public	void	InitSetting(bool isCritical_, Constants.EAbilityType abilityColor_, bool isRaid_)
	{
		this.isSetup = true;
		this.state = State.Init;
		this.isCritical = isCritical_;
		this.isRaid = isRaid_;
		this.abilityColor = abilityColor_;
	}

	void OnDisable()
	{
		this.effect = null;
		this.isSetup = false;
	}
}

using UnityEngine;

/// <summary>
/// エフェクト.
/// </summary>
public class HitEffect : MonoBehaviour
{
	public ParticleEmitter[] effects;		// 対象のパーティクル
	public float emitTime = 1.0f;			// エミットタイム：0.0はカウントで
									
	
	// エミット制御
	int emitCount = 0;						// エミット回数
	float	lapsedTime;						// 経過タイム
	bool isEmit;

	//-------------------------------------------
	/// <summary>
	/// エミッタ初期化.
	/// </summary>
	//-------------------------------------------
	void	Awake ()
	{
		isEmit = false;
		lapsedTime = 0.0f;
		foreach(ParticleEmitter pe in effects)
		{
			if (pe != null)
			{
				pe.emit = false;
			}
		}
	}

	//-------------------------------------------
	/// <summary>
	/// 起動.
	/// </summary>
	//-------------------------------------------
	void	Update ()
	{	

		// エミット中
		if(isEmit)
		{
			// 時間計測
			lapsedTime += Time.deltaTime;
			
			// 所定のエミット時間を超えたら、エミットOFF
			if(lapsedTime >= emitTime)
			{
				// エミッタOFF
				foreach(ParticleEmitter pe in effects)
				{
					if (pe != null)
					{
						pe.emit = false;
					}
				}
				isEmit = false;
			}
		}
	}

	//-------------------------------------------
	/// <summary>
	/// エミット.
	/// </summary>
	//-------------------------------------------
	public void Emit()
	{
		// エミット中なら何もしない
		if (isEmit) return;

		foreach(ParticleEmitter pe in effects)
		{
			// エミッターが存在すれば制御を開始する
			if (pe != null)
			{
				// （強制的に）SetActive(true)
				pe.gameObject.active = true;

				// 第1引数が0.0ならば、設定カウント依存の動作をする
				if (emitTime > 0.0f)
				{
					// エミットON
					pe.emit = true; 
				}
				// 　エミット依存
				else
				{
					
					int emitNum = this.emitCount;
					
					// 引数で設定されたエフェクトの個数が0指定の時は、
					// エフェクトスクリプト(HitEffect)で設定された
					// 個数をランダムで設定する。
					if(emitNum == 0)
					{
						emitNum = (int)UnityEngine.Random.Range(pe.minEmission, pe.maxEmission);
					}
					
					// エミット
					pe.Emit(emitNum);
					
				}
			}
		}
		
		// エミット開始
		this.isEmit = true;
		lapsedTime = 0.0f;
	}
	//-------------------------------------------
	/// <summary>
	/// エミット.
	/// 指定の数をエミットする.
	/// 時間は０が指定される
	/// </summary>
	//-------------------------------------------
	public void Emit(int cnt)
	{
		emitCount = cnt;
		emitTime = 0.0f;
		
		this.Emit();
	}
	
	
	//-------------------------------------------
	/// <summary>
	/// エミット.
	/// 指定の時間だけエミットをかける。
	/// 指定時間だけたったらエミットを抑止する.
	/// 個数は指定しない(０)
	/// </summary>
	//-------------------------------------------
	public void Emit( float t )
	{
		emitTime = t;
		emitCount = 0;
		
		this.Emit();
	}
	
	//-------------------------------------------
	/// <summary>
	/// 色変えエフェクタ.
	/// 外部用
	/// </summary>
	/// <param name='col'>
	/// Col.設定する色
	/// </param>
	/// <param name='onlyRoot'>
	/// If set to <c>true</c> only root.
	/// ルートのみ行うフラグ
	/// </param>
	//-------------------------------------------
	public void SetColor(EffectColor col, bool onlyRoot)
	{
	
		foreach(ParticleEmitter pe in effects)
		{
			// エミッターが存在すれば制御を開始する
			if (pe != null)
			{
			
				// エミッターのアニメーションコンポーネントを拾う
				ParticleAnimator pa = pe.GetComponent<ParticleAnimator>();
				if(pa != null)
				{
				
					// 色変更
					Color[] tmp = pa.colorAnimation;
					
					// 設定数だけ確保
					for(int i=0; i < 5; ++i )
					{
						if(i < col.col.Length)
						{
							tmp[i] = col.col[i];
						}
					}
					pa.colorAnimation = tmp;
				}
			}
			
			if(onlyRoot)break;
		}
	}
}

/*
 * Keeps the menu bar's coin and jewel counters in step with ApplicationData and plays a floating
 * "+n" or "-n" number whenever the data posts a pending gain or loss. Each LateUpdate compares the
 * last shown values (preCoin, preJewel) with the current ones and refreshes the text, and it reads
 * the DispAdd/DispSub fields, which each effect coroutine zeroes as it starts so that one posted
 * amount is shown once. The is*Effect and isMoveCoin flags stop LateUpdate from starting the same
 * coroutine again while one is running. Hide, HideMenu and HideButton toggle the bar's parts, and
 * ChangeStyle swaps the frame sprite and pulses a gray overlay during lucky time.
 */
using UnityEngine;
using System.Collections;

public class UIMenuBar : Layout2D
{
	/// <summary>
	/// Seconds over which an effect's alpha is lerped from 1 to 0; with 2, alpha is 0.5 one second
	/// in.
	/// </summary>
	public float fadeTime = 2.0f;
	/// <summary>
	/// Local Y added to an effect's text every frame, so the rise depends on frame rate: at 0.001
	/// over 120 frames it climbs 0.12.
	/// </summary>
	public float move = 0.001f;
	
	public SpriteText coinText;
	public SpriteText jewelText;
	
	public SpriteText coinEffect;
	public SpriteText jewelEffect;
	
	public AudioClip seCoin;
	public AudioClip seJewel;
	
	public tk2dSprite[] sprites;
	private tk2dSprite frame;
	
	/// <summary>
	/// Last values written to the texts; LateUpdate refreshes a counter whenever app data differs
	/// from these, and both start at 0.
	/// </summary>
	private int preCoin;
	private int preJewel;
	
	/// <summary>
	/// Each flag is true while its coroutine runs, so LateUpdate starts at most one coroutine of
	/// each kind.
	/// </summary>
	private bool isMoveCoin;
	private bool isAddCoinEffect;
	private bool isSubCoinEffect;
	private bool isAddJewelEffect;
	private bool isSubJewelEffect;
	
	private Transform coinTextTrans;
	private Transform coinEffectTrans;
	private Transform jewelEffectTrans;
	private ApplicationData myAppData;
	
	public UIMarquee marquee;//メニューバーに流れるメッセージコントローラ
	public UIEntranceButton entranceButton;//相談係ボタン
	public UIButton jewelButton;//ジュエルボタン
	
	/// <summary>
	/// Set by the first instance to wake; later instances leave it unchanged.
	/// </summary>
	public static UIMenuBar Instance = null;
	
#region private-var
	private tk2dSprite grayFrame;
	private float yCoinPos;/**coin表示位置のY座標*/
	#endregion
	
	protected override void Awake()
	{
		base.Awake();
		if(frame == null)
		{
			frame = GetComponent<tk2dSprite>();
		}
		
		if(coinText != null)
		{
			coinTextTrans = coinText.transform;
			yCoinPos = coinTextTrans.localPosition.y;
		}
		
		if(coinEffect != null)
		{	
			coinEffect.Hide(true);
			coinEffectTrans = coinEffect.transform;			
		}
		
		if(jewelEffect != null)
		{
			jewelEffect.Hide(true);
			jewelEffectTrans = jewelEffect.transform;
		}
		
		if(grayFrame == null)
		{
			// Requires a child named "GrayFrame"; it starts hidden and is shown only for lucky
			// time.
			grayFrame = myTransform.Find("GrayFrame").GetComponent<tk2dSprite>();
			grayFrame.Hide(true);
		}
		if(Instance == null)
		{
			Instance = this;
		}
		myAppData = ApplicationDataManager.AppData;
	}
	
	void Start ()
	{
		//ハイスペックモデルならばジュエルボタンが出ている
		if(!CrazyTower.IsLowSpecModel() 
			&& jewelButton != null)//IsLowSpecModel()はecsdkでもつかっているため、同じ
		{
			// Only non-low-spec models route the jewel button to JewelButton, which is invoked by
			// its name.
			jewelButton.scriptWithMethodToInvoke = this;
			jewelButton.methodToInvoke = "JewelButton";
		}
	}
	
	/**コインの増加量のダイアログ表示後に初期位置に戻す*/
	public void InitCoinMove()
	{
		// Clears the flag and snaps the coin text back to the Y captured in Awake.
		isMoveCoin = false;
		coinText.transform.localPosition = new Vector3(coinText.transform.localPosition.x,
				yCoinPos,coinText.transform.localPosition.z);
	}
	
	void LateUpdate()
	{
		// No counters or effects are updated while scene index 0 is loaded.
		if(Application.loadedLevel == 0)
		{
			return;
		}
		// Coins are compared as int; a new rise-and-update starts only when none is running.
		if(preCoin != (int)myAppData.CurrentCoin 
			&& coinText != null)
		{	
			if(!isMoveCoin)
			{	
				StartCoroutine(AddCoinMove());				
			}			
		}
		
		if(preJewel != myAppData.CurrentJewel
			&& jewelText != null
			)
		{
			//運を獲得したのか
			if(preJewel < myAppData.CurrentJewel)
			{
				// A jewel gain is shown only when IsJewelAddAvailable; otherwise preJewel keeps
				// its old value and the check repeats each frame until it passes. A decrease is
				// shown at once.
				if(myAppData.IsJewelAddAvailable())
				{
					// "{0:#,0}" groups thousands, e.g. 12345 shows as "12,345" with the culture's
					// separator.
					jewelText.Text = string.Format("{0:#,0}",myAppData.CurrentJewel);
					preJewel = myAppData.CurrentJewel;
				}
			}else{
				jewelText.Text = string.Format("{0:#,0}",myAppData.CurrentJewel);
				preJewel = myAppData.CurrentJewel;				
			}
		}
				
		// A loss is checked before a gain and fires on any nonzero value, while a gain needs a
		// positive one; the else-if starts at most one coin effect per frame.
		if(!isSubCoinEffect && myAppData.DispSubCoin != 0)
		{
			StartCoroutine(SubCoinEffect());
		}else if(!isAddCoinEffect && myAppData.DispAddCoin > 0)
		{			
			StartCoroutine(AddCoinEffect());
		}
		
		if(!isSubJewelEffect && myAppData.DispSubJewel != 0)
		{
			StartCoroutine(SubJewelEffect());
		}else if(!isAddJewelEffect && myAppData.DispAddJewel > 0)
		{
			//運を獲得しているときのみ
			if(myAppData.IsJewelAddAvailable())
			{
				// DispAddJewel is left untouched until gains are available, so the "+n" waits
				// rather than being lost.
				StartCoroutine(AddJewelEffect());
			}
		}
	}
	
	/**coin数表示を上に上げながらテキスト変更*/
	private IEnumerator AddCoinMove()
	{
		if(!isMoveCoin)
		{
			isMoveCoin = true;
			Vector3 pos = Vector3.zero;
			// Lifts the text 0.01 per frame until its local Y reaches 0.1; from 0 that takes ten
			// frames.
			while(coinTextTrans.localPosition.y < 0.1f)
			{
				pos = coinTextTrans.localPosition;
				pos.y += 0.01f;
				coinTextTrans.localPosition = pos;
				yield return null;
			}
			
			// The coin sound plays only for an increase.
			if (preCoin < myAppData.CurrentCoin) {
				BriterenSoundManager.playSe(seCoin);
			}
			
			// Only after the rise does the text change, then it drops back to its resting Y.
			coinText.Text = string.Format("{0:#,0}",(int)myAppData.CurrentCoin);
			preCoin = (int)myAppData.CurrentCoin;
			
			pos = coinTextTrans.localPosition;
			pos.y = yCoinPos;
			coinTextTrans.localPosition = pos;
			
			// Holding isMoveCoin for a second keeps LateUpdate from restarting the move; a change
			// in that window still differs from preCoin and is shown on the next cycle.
			yield return new WaitForSeconds(1f);
		}
		
		isMoveCoin = false;
		yield return null;
	}
	
	/**コインの獲得エフェクトが可能な場合動かす*/
	private IEnumerator AddCoinEffect()
	{
		isAddCoinEffect = true;
		
		// The pending amount is read and then zeroed, so it is shown once; an amount posted while
		// this runs is picked up after the flag clears.
		coinEffect.Text = "+" + myAppData.DispAddCoin.ToString();
		myAppData.DispAddCoin = 0;
		// The gain color differs from the loss color used in SubCoinEffect.
		coinEffect.color = (Color)new Color32(53,204,255,255);
		
		// Every run restarts the text at the same local position before it rises.
		coinEffectTrans.localPosition = new Vector3(0.08f,0.1f,-0.1f);
		coinEffect.Hide(false);
		
		float deltaTime = 0f;
		
		while(coinEffect.color.a > 0f)
		{
			Color col = coinEffect.color;
			// Alpha is Lerp(1, 0, elapsed / fadeTime), and Lerp clamps, so alpha stays 0 once
			// elapsed reaches fadeTime.
			col.a = Mathf.Lerp(1,0,deltaTime /fadeTime);
			coinEffect.Color = col;
				
			Vector3 pos = coinEffectTrans.localPosition;
			pos.y += move;
			
			coinEffectTrans.localPosition = pos;
			
			deltaTime += Time.deltaTime;
			yield return null;
		}
		
		coinEffect.Hide(true);
		isAddCoinEffect = false;
		yield return null;
	}
	
	/**コインを減らしたとき（撤去など）のエフェクト*/
	private IEnumerator SubCoinEffect()
	{
		isSubCoinEffect = true;
		
		// No sign is added here, so the text shows DispSubCoin exactly as ToString formats it.
		coinEffect.Text = myAppData.DispSubCoin.ToString();
		myAppData.DispSubCoin = 0;
		coinEffect.color = (Color)new Color32(255,53,100,255);
		
		coinEffectTrans.localPosition = new Vector3(0.08f,0.1f,-0.1f);
		coinEffect.Hide(false);
		
		float deltaTime = 0f;
		
		while(coinEffect.color.a > 0f)
		{
			Color col = coinEffect.color;
			col.a = Mathf.Lerp(1,0,deltaTime /fadeTime);
			coinEffect.Color = col;
				
			Vector3 pos = coinEffectTrans.localPosition;
			pos.y += move;
			
			coinEffectTrans.localPosition = pos;
			
			deltaTime += Time.deltaTime;
			yield return null;
		}
		
		coinEffect.Hide(true);
		isSubCoinEffect = false;
		yield return null;
	}
	
	/**運の獲得エフェクト*/
	private IEnumerator AddJewelEffect()
	{
		isAddJewelEffect = true;
		
		jewelEffect.Text = "+" + myAppData.DispAddJewel.ToString();
		myAppData.DispAddJewel = 0;
		jewelEffect.color = (Color)new Color32(53,204,255,255);
		
		jewelEffectTrans.localPosition = new Vector3(0.08f,0.1f,-0.1f);
		jewelEffect.Hide(false);
		
		// The jewel sound plays when its gain effect starts; the coin sound plays in AddCoinMove
		// instead.
		BriterenSoundManager.playSe(seJewel);
		
		float deltaTime = 0f;
		
		while(jewelEffect.color.a > 0f)
		{
			Color col = jewelEffect.color;
			col.a = Mathf.Lerp(1,0,deltaTime /fadeTime);
			jewelEffect.Color = col;
				
			Vector3 pos = jewelEffectTrans.localPosition;
			pos.y += move;
			
			jewelEffectTrans.localPosition = pos;
			
			deltaTime += Time.deltaTime;
			yield return null;
		}
		
		jewelEffect.Hide(true);
		isAddJewelEffect = false;
		yield return null;
	}
	
	/**運を消費したときのエフェクト*/
	private IEnumerator SubJewelEffect()
	{
		isSubJewelEffect = true;
		
		jewelEffect.Text = myAppData.DispSubJewel.ToString();
		myAppData.DispSubJewel = 0;
		jewelEffect.color = (Color)new Color32(255,53,100,255);
		
		jewelEffectTrans.localPosition = new Vector3(0.08f,0.1f,-0.1f);
		jewelEffect.Hide(false);
		
		float deltaTime = 0f;
		
		while(jewelEffect.color.a > 0f)
		{
			Color col = jewelEffect.color;
			col.a = Mathf.Lerp(1,0,deltaTime /fadeTime);
			jewelEffect.Color = col;
				
			Vector3 pos = jewelEffectTrans.localPosition;
			pos.y += move;
			
			jewelEffectTrans.localPosition = pos;
			
			deltaTime += Time.deltaTime;
			yield return null;
		}
		
		jewelEffect.Hide(true);
		isSubJewelEffect = false;
		yield return null;
	}
	
	/**メニューバーを表示・非表示*/
	public void HideMenu(bool isHidden)
	{
		// Only unhiding during an active lucky time shows the gray overlay; hiding always hides
		// it.
		frame.Hide(isHidden);
		
		//ラッキータイムならばGrayFrameが非表示
		if(isHidden){
			//表示しない場合は確実に非表示処理を行う
			grayFrame.Hide(true);
		}else if(LuckyTimeController.Instance != null
			&& LuckyTimeController.Instance.IsPlay)
		{
			grayFrame.Hide(false);
		}
		
		// Null entries in sprites are skipped.
		foreach(tk2dSprite s in sprites)
		{
			if(s != null)
			{
				s.Hide(isHidden);
			}
		}
		
		if(coinText != null)
		{
			coinText.Hide(isHidden);
		}
		if(jewelText != null)
		{
			jewelText.Hide(isHidden);
		}
		if(marquee != null)
		{
			marquee.Hide(isHidden);
		}
		
	}
	
	/**メニューバー=運石ボタン、相談係などのボタンを表示・非表示*/
	public void HideButton(bool isHidden)
	{
		if(entranceButton != null)
		{
			entranceButton.Hide(isHidden);
		}
		if(jewelButton != null)
		{
			jewelButton.Hide(isHidden);
		}
		
	}
	
	/**メニューバーを表示・非表示（ボタンも含めて）*/
	public void Hide(bool isHidden)
	{
		// Hides or shows the bar and its buttons together.
		HideMenu(isHidden);
		HideButton(isHidden);
	}
	
	/**メニューバーのマーキーを設定*/
	public void SetMarquee(string mes)
	{
		if(marquee != null)
		{
			marquee.Setup(mes);
		}
	}
		
	/**ラックなどのときメニューバーを変える*/
	public void ChangeStyle(bool isLuckyTime)
	{
		if(isLuckyTime)
		{
			// The gold frame comes with a pulsing overlay; passing false only restores the normal
			// frame, and LuckyTime ends on its own once IsPlay turns false.
			frame.spriteId = frame.GetSpriteIdByName("under_flamegold");
			StartCoroutine(LuckyTime());
		}else{
			frame.spriteId = frame.GetSpriteIdByName("under_flame");
		}
	}
	
	/**UIMenuBarController=運石ボタンを押したとき*/
	private void JewelButton()
	{
		// Opens the jewel menu only after the business tutorial is finished and while no menu is
		// open.
		if(TutorialManager.IsFinishBusinessTutorial()
			&& !UIController.IsOpenMenu)
		{
			//メニューを開く
			UIController.Instance.CallMenu("JewelMenuPanel",0,true,false,true,null);
		}	
	}
	
	/**ラッキータイムの点滅制御*/
	private IEnumerator LuckyTime()
	{
		//grayFrameをうっすら再生
		grayFrame.Hide(false);
		float speed = 2;
		float deltaTime = 0;
		// Runs while LuckyTimeController.Instance reports IsPlay, so that instance must exist.
		while (LuckyTimeController.Instance.IsPlay)
		{
			Color col = grayFrame.color;
			// PingPong(t, 1) takes alpha 0→1→0; t gains 2 per second, so one full pulse lasts one
			// second.
			col.a = Mathf.PingPong(deltaTime, 1f);
			grayFrame.color = col;
			deltaTime += Time.deltaTime * speed;
			yield return null;
		}
		//終わったら非表示
		grayFrame.Hide(true);
		
		yield return null;
	}
}

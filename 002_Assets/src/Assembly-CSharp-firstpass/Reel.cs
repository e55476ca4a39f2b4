/*
 * Drives one slot reel of 21 sprites stacked in a vertical strip. Spin starts a coroutine that
 * scrolls every sprite down by speed each frame, wrapping at the bottom and showing only sprites
 * inside a fixed band. After a per-reel time, Stop picks which strip index lands in the middle
 * row: it steers toward the requested yaku on the requested line or, for "blank" on reel 2, away
 * from any line that Slot's check reports. The coroutine keeps scrolling until that index reaches
 * y 0, snaps all sprites there, plays the stop sound and sets IsStop.
 */
using UnityEngine;
using System;
using System.Collections;

public class Reel : MonoBehaviour
{
	public enum ELine
	{
		eUp,
		eCenter,
		eDown,
		eLeftUp,
		eRightUp,
		eMax
	};

	public int reelNo;
	public AudioClip spinSe;
	public AudioClip stopSe;
	private int soundId = 0;

	/// <summary>
	/// Sorted by numeric sprite name in Awake so that index i shows reelArray[reelNo, i];
	/// patternTransform caches their transforms at the same indices.
	/// </summary>
	public tk2dSprite[] pattern = new tk2dSprite[21];
	private Transform[] patternTransform = new Transform[21];

	private float patternWidth;
	private float patternHeight;
	private float height;

	private Rect visibleArea = new Rect();

	private bool isSpin = false;
	public bool IsSpin
	{
		get {return isSpin;}
		set {isSpin = value;}
	}

	private bool isStop = true;
	public bool IsStop
	{
		get {return isStop;}
	}

	private float speed = 0.1f;

	//スピン時に止める図柄
	private float offsetY;
	private int decisionLine;
	private string yaku = "";

	/// <summary>
	/// Written by Stop: element 0 is the row above the middle, element 1 is the middle row and
	/// element 2 is the row below; elements 3 and 4 are not written here.
	/// </summary>
	private int[] dispPatternNo = new int[5];
	private string[] dispPattern = new string[5];
	/// <summary>
	/// Holds one row of 21 symbol names per reelNo; InitSetting assigns them to sprites in strip
	/// order, and Stop reads the landed symbols from it.
	/// </summary>
	private string[,] reelArray = new string[,]
	{
		{"coin","doctor","seven","seven","seven","coin","build","door","jewel","box","cat","doctor","box","build","cat" ,"coin","review","door","seven","box","cat"},
		{"box","doctor","coin","seven","cat","door","review","box","jewel","coin","door","box","doctor","coin","cat","build","box","door","coin","box","review"},
		{"coin","review","door","seven","coin","jewel","door","box","coin","build","doctor","cat","box","coin","review","door","box","coin","jewel","doctor","box"}
	};
	
	public bool isLoop = false; private bool isPause = false;

	private float mSpinTime = 0.7f;

	public string GetDispPattern(int line)
	{
		return dispPattern[line];
	}

	/// <summary>
	/// Sorting must run before caching so that patternTransform[i] matches pattern[i]; a null slot
	/// leaves its transform entry null while cnt still advances.
	/// </summary>
	private void Awake ()
	{
		//名前でソート
		SortObject();
		
		int cnt = 0;
		foreach( tk2dSprite clip in pattern )
		{
			if( clip != null ){
				patternTransform[cnt] = clip.transform;
			}
			cnt++;
		}
	}

	private void SortObject()
	{
		//名前でソート
		ArrayList array = new ArrayList();
		// Sprite names must parse as integers for the comparer; the copy back expects the list to
		// hold as many sprites as pattern has slots.
		foreach( tk2dSprite clip in pattern )
		{
			if( clip != null )
				array.Add( clip );
		}
		
		System.Collections.IComparer myComparer = new myReverserClass();
		if( array != null )
			array.Sort(myComparer);
		
		for( int i=0 ; i < pattern.Length ; i++ ) {
			pattern[i] = (tk2dSprite)array[i];
		}
		
		array.Clear();
		array = null;
	}

	
	// Use this for initialization
	private void Start ()
	{
		InitSetting();
	}

	private void InitSetting()
	{
		height = 0.0f;

		float stockY = 0.0f;

		int i = 0;
		foreach( tk2dSprite clip in pattern )
		{
			if( clip != null ){
				clip.spriteId = clip.GetSpriteIdByName( reelArray[reelNo,i] );
				clip.GetMeshSize(ref patternWidth, ref patternHeight);

				// Truncates to two decimals, so 0.987 becomes 0.98 and every strip step uses the
				// same fixed height.
				patternHeight = (int)( patternHeight * 100 ) / 100.0f;

				// The first sprite sits three heights up, and offsetY keeps this top as the point
				// where Move wraps sprites back in.
				if(i==0){
					stockY = patternHeight * 3.0f;
					offsetY = stockY;
				}
				
				// Each following sprite sits one height lower, so with height h sprite i starts at
				// (3 - i)h and the total height becomes 21h.
				clip.transform.localPosition = new Vector3(0.0f, stockY , 0.0f);
				stockY -= patternHeight;
				height += patternHeight;

				// Sprites with index above 5 start hidden; Move later shows or hides each one from
				// its position.
				if( i > 5 ){
					clip.Hide(true);
				}

				i++;
			}
		}

		// The visible band runs from y = 3h down to y = -3h; Move tests y against both ends.
		visibleArea = new Rect(0.0f,patternHeight*3.0f, 0.0f, -(patternHeight*3.0f));
	}

	/// <summary>
	/// Resets the stop state, records the target line and yaku for Stop, keeps the id of the
	/// looping spin sound so it can be stopped later, and launches UpdateSpin.
	/// </summary>
	public void Spin(float _speed, int _line, string _yaku)
	{
		isSpin = true;
		speed = _speed;
		isStop = false;
		decisionLine = _line;
		yaku = _yaku;

		soundId = BriterenSoundManager.playSe( spinSe, 0.5f, 1.0f, false, 1);
		isPause = false;
		
		StartCoroutine( this.UpdateSpin() );
	}

	/// <summary>
	/// 確率設定にのっとり、ストップを決める
	/// </summary>
	public void Stop()
	{
		//表示されている図柄を判定
		float minY = patternHeight;
		// The middle row is the sprite with the lowest y within [0, patternHeight]; dispIndex
		// stays 0 if no sprite qualifies.
		int dispIndex = 0;
		int cnt = 0;
		foreach( tk2dSprite clip in pattern )
		{
			if( clip != null ){
				if( patternTransform[cnt].localPosition.y >= 0.0f ){
					if( patternTransform[cnt].localPosition.y <= patternHeight ){
						if( minY > patternTransform[cnt].localPosition.y ){
							minY = patternTransform[cnt].localPosition.y;
							dispIndex = cnt;
						}
					}
				}
			}
			cnt++;
		}

		int mainIndex = dispIndex;

		// Neighbours wrap around the 21-entry strip: middle 0 gives up 20 and down 1, and middle
		// 20 gives up 19 and down 0.
		int upIndex = mainIndex - 1;
		if( upIndex < 0 )
			upIndex = pattern.Length - 1;
		int downIndex = mainIndex + 1;
		if( downIndex >= pattern.Length )
			downIndex = 0;

		dispPatternNo[0] = upIndex;
		dispPatternNo[1] = mainIndex;
		dispPatternNo[2] = downIndex;

		dispPattern[0] = reelArray[reelNo,upIndex];
		dispPattern[1] = reelArray[reelNo,mainIndex];
		dispPattern[2] = reelArray[reelNo,downIndex];


		if(yaku == "blank")
		{
			if(reelNo == 2)
			{
				// Shifts the whole window one strip position per pass and rewrites dispPattern
				// each time, until Slot's line check returns false.
				while(Slot.Instance.EffectiveLineCheck())
				{
					upIndex++;
					if( upIndex >= pattern.Length )
						upIndex = 0;
					mainIndex++;
					if( mainIndex >= pattern.Length )
						mainIndex = 0;
					downIndex++;
					if( downIndex >= pattern.Length )
						downIndex = 0;
					
					dispPatternNo[0] = upIndex;
					dispPatternNo[1] = mainIndex;
					dispPatternNo[2] = downIndex;
					
					dispPattern[0] = reelArray[reelNo,upIndex];
					dispPattern[1] = reelArray[reelNo,mainIndex];
					dispPattern[2] = reelArray[reelNo,downIndex];
				}
			}
		}
		else
		{
			// ConvertLine turns a diagonal line into a row on this reel; eLeftUp, for example, is
			// the upper row on reel 0, the middle row on reel 1 and the lower row on reel 2.
			int sLine = ConvertLine(decisionLine);
			//特定の役にストップさせる場合
			
			int i = 0;
			// i starts at the current index of the row where the yaku must land, so the search
			// below moves forward from where the reel stopped.
			switch(sLine)
			{
				case (int)ELine.eCenter:
					i = mainIndex;
					break;
				case (int)ELine.eUp:
					i = upIndex;
					break;
				case (int)ELine.eDown:
					i = downIndex;
					break;
				case (int)ELine.eLeftUp:
					if(reelNo == 0)
						i = upIndex;
					else if(reelNo == 1)
						i = mainIndex;
					else if(reelNo == 2)
						i = downIndex;
					i = downIndex;
					break;
				case (int)ELine.eRightUp:
					if(reelNo == 0)
						i = downIndex;
					else if(reelNo == 1)
						i = mainIndex;
					else if(reelNo == 2)
						i = upIndex;
					break;
			}
			
			// Walks forward, wrapping, until reelArray names the yaku; count tracks the wraps, and
			// once it exceeds 3 the yaku is logged, replaced by blank, and i is left where it
			// stopped.
			int count = 0;
			while( yaku != reelArray[reelNo,i] )
			{
				i = i + 1;
				if( i >= pattern.Length ) {
					i = 0;
					count = count + 1;
				}
				if( count > 3 ){
					Debug.LogError("Missiong " + yaku);
					yaku = "blank";
					break;
				}
			}

			// On reel 0 a seven always uses index 3, one of the three consecutive seven entries in
			// that row.
			if( yaku == "seven" && reelNo == 0 )
				i = 3;
				
			// Rebuilds the window so that index i sits on the target row; for eUp with i 20 this
			// gives up 20, middle 0 and down 1.
			switch(sLine)
			{
				case (int)ELine.eCenter:
					mainIndex = i;
					upIndex = mainIndex - 1;
					if( upIndex < 0)
						upIndex = pattern.Length - 1;
					downIndex = mainIndex + 1;
					if( downIndex >= pattern.Length )
						downIndex = 0;
					break;
				case (int)ELine.eUp:
					upIndex = i;
					mainIndex = upIndex + 1;
					if( mainIndex >= pattern.Length )
						mainIndex = 0;
					downIndex = mainIndex + 1;
					if( downIndex >= pattern.Length )
						downIndex = 0;
					break;
				case (int)ELine.eDown:
					downIndex = i;
					mainIndex = downIndex - 1;
					if( mainIndex < 0)
						mainIndex = pattern.Length - 1;
					upIndex = mainIndex - 1;
					if( upIndex < 0)
						upIndex = pattern.Length - 1;
					break;
			}
		}

		// Writes the final window; for a blank on reels 0 and 1 this repeats the values found
		// above.
		dispPatternNo[0] = upIndex;
		dispPatternNo[1] = mainIndex;
		dispPatternNo[2] = downIndex;

		dispPattern[0] = reelArray[reelNo,upIndex];
		dispPattern[1] = reelArray[reelNo,mainIndex];
		dispPattern[2] = reelArray[reelNo,downIndex];
	}

	/// <summary>
	/// Maps a diagonal line to the row it crosses on this reel; eRightUp is the mirror case, lower
	/// on reel 0 and upper on reel 2, and all other lines pass through unchanged.
	/// </summary>
	private int ConvertLine(int line)
	{
		int sLine = line;
		if( sLine == (int)ELine.eLeftUp ){
			if(reelNo == 0)
				sLine = (int)ELine.eUp;
			else if(reelNo == 1)
				sLine = (int)ELine.eCenter;
			else if(reelNo == 2)
				sLine = (int)ELine.eDown;
		}
		else if( sLine == (int)ELine.eRightUp ){
			if(reelNo == 0)
				sLine = (int)ELine.eDown;
			else if(reelNo == 1)
				sLine = (int)ELine.eCenter;
			else if(reelNo == 2)
				sLine = (int)ELine.eUp;
		}
		return sLine;
	}

	private IEnumerator UpdateSpin()
	{
		isSpin = true;
		isLoop = true;

		float deltaTime = 0.0f;
		// Reel 0 spins 0.7 s, reel 1 1.4 s and reel 2 2.1 s before it may stop.
		float stepTime = mSpinTime * (reelNo + 1);	// 何秒かけてストップ状態への移行をするか決める
		while(isLoop)
		{
			Move();
			deltaTime += Time.deltaTime;
			if(deltaTime > stepTime)
			{
				if(reelNo == 2)	// 最後のリール停止時に
				{
					// Reel 2 keeps spinning past its time until reels 0 and 1 report IsStop.
					if(Slot.Instance.reels[0].IsStop && Slot.Instance.reels[1].IsStop)
					{
						isLoop = false;
					}
				}
				else
				{
					isLoop = false;
				}

				// A pause flagged by OnApplicationPause ends the loop once the step time has
				// passed.
				if(isPause == true)
				{
					isLoop = false;
				}
			}

			// Hard cap at three times the step time, 6.3 s on reel 2, even if the other reels have
			// not stopped.
			if(deltaTime > stepTime * 3.0f)
			{
				isLoop = false;
			}
			yield return null;
		}

		// Chooses the landing index now; the reel then keeps scrolling until that sprite comes
		// into the middle row.
		Stop();

		while(isSpin)
		{
			Move();

			int index = dispPatternNo[1];
			Vector3 pos = patternTransform[index].localPosition;

			// Once the chosen sprite falls into [0, patternHeight], every sprite shifts by -y so
			// the chosen one lands exactly at y 0 and the strip spacing is kept.
			if( pos.y >= 0.0f &&
			    pos.y <= patternHeight ){
				isSpin = false;

				//補正する為にどれだけ座標をずらさなければいけないか計算する
				float compensation = 0.0f - pos.y;

				int cnt = 0;
				foreach( tk2dSprite clip in pattern )
				{
					if( clip != null ){
						pos = patternTransform[cnt].localPosition;
						pos.y += compensation;
						patternTransform[cnt].localPosition = pos;
					}
					cnt++;
				}
			}
			yield return null;
		}

		// Ends the looping spin sound by its id before playing the one-shot stop sound; IsStop is
		// raised only after the snap.
		BriterenSoundManager.stop( soundId, 0.0f );
		BriterenSoundManager.playSe( stopSe, 1.0f, 1.0f, false, 1);

		isStop = true;

		yield return null;
	}

	private class myReverserClass : System.Collections.IComparer
	{
		/// <summary>
		/// Orders sprites in ascending order of the integer value of their names; a name that is
		/// not integer text makes int.Parse throw.
		/// </summary>
		public int Compare(object x, object y)
		{
			int intX = int.Parse(((tk2dSprite)x).name);
			int intY = int.Parse(((tk2dSprite)y).name);

			int retval = -1;
			if (intX > intY)
				retval = 1;
			else if (intX == intY)
				retval = 0;
			
			return retval;
		}
	}

	/// <summary>
	/// Moves every sprite down by speed; below minY = -(height - offsetY) a sprite re-enters at the
	/// top with its overshoot kept, so with h = 1, y -18.05 becomes 2.95.
	/// </summary>
	private void Move()
	{
		Vector3 pos;

		float minY = -(height - offsetY);
		for (int i = 0; i < pattern.Length; i++)
		{
			tk2dSprite pat = pattern[i];

			if( pat != null )
			{
				pos = patternTransform[i].localPosition;
				float diff = speed;
				pos.y -= diff;

				if (pos.y <= minY)
				{
					float value = pos.y - minY;
					pos.y = offsetY + value;
				}

				patternTransform[i].localPosition = pos;
				
				// A sprite is shown only inside the band from visibleArea.y down to
				// visibleArea.height, which is 3h to -3h.
				if( ( pos.y <= visibleArea.y ) && ( pos.y >= visibleArea.height ) ){
					pat.Hide(false);
				}
				else{
					pat.Hide(true);
				}
			}
		}
	}

	/// <summary>
	/// While the reel is spinning, marks a pause so that UpdateSpin ends its timed loop early.
	/// </summary>
	private void OnApplicationPause()
	{
		if(isSpin)
			isPause = true;
	}
}

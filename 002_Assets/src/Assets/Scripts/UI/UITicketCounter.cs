/*
 * Shows four ticket counts (Bronze, Silver, Gold, Platina) and bounces a ticket's icon when its
 * count changes. Awake makes the first instance the static Instance and finds the sprites by child
 * path. InitSetting zeroes the counts, lays the counter out and shows it. UpdateCount sets the
 * text and starts Production, whose per-type flag stops bounces from overlapping.
 */
using UnityEngine;
using System.Collections;

public class UITicketCounter : Layout2D {

	public static UITicketCounter self;
	public static UITicketCounter Instance { get { return self; } }
	
	tk2dSprite frame;
	tk2dSprite[] tickets = new tk2dSprite[4];
	SpriteText[] numbers = new SpriteText[4];
	/// <summary>
	/// True while that ticket's bounce is running.
	/// </summary>
	bool[] flags = new bool[4];
	
	protected override void Awake()
	{
		if(self == null) self = this;
		
		base.Awake();
		
		if(frame == null)
			frame = myTransform.Find("Frame").GetComponent<tk2dSprite>();
		
		string[] types = {
			"Bronze",
			"Silver",
			"Gold",
			"Platina"
		};
		
		for(int i=0; i<4; ++i)
		{
			string s = "Frame/"+types[i];
			
			if(tickets[i] == null)
				tickets[i] = myTransform.Find(s).GetComponent<tk2dSprite>();
				
			if(numbers[i] == null)
				numbers[i] = myTransform.Find(s+"/Num").GetComponent<SpriteText>();
		}
	}
	
	void Start()
	{
		Hide(false);
	}
	
	public void Hide(bool isHidden)
	{
		if(frame != null)
			frame.Hide(isHidden);
		
		for(int i=0; i<4; ++i)
		{
			if(tickets[i] != null)
				tickets[i].Hide(isHidden);
			if( numbers[i] != null)
				numbers[i].Hide(isHidden);
		}
	}
	
	public void InitSetting(Camera cam)
	{
		for(int i=0; i<4; ++i)
		{
			if(numbers[i] != null)
				numbers[i].Text = "0";
		}
		
		SetPoint(cam);
		SetScale();
		
		Hide(false);
	}
	
	/// <summary>
	/// type indexes the Bronze, Silver, Gold, Platina order and must be 0 to 3.
	/// </summary>
	public void UpdateCount(int type, int value)
	{
		if(numbers[type] != null)
		{
			numbers[type].Text = value.ToString();
			StartCoroutine(Production(type));
		}
	}
	
	private IEnumerator Production(int type)
	{
		// A call during a running bounce only changes the text.
		if(flags[type] == false)
		{
			flags[type] = true;
			
			float up = 0.05f;
			Transform trans = tickets[type].transform;
			Vector3 init_pos = trans.localPosition;
			Vector3 pos = Vector3.zero;
			
			float deltaTime = 0;
			float speed = 5.0f;
			
			// At speed 5, deltaTime reaches 1 after about 0.2 seconds, lifting the icon up to 0.05
			// local units; it then snaps back to its start position.
			while(deltaTime < 1.0f)
			{
				pos = init_pos;
				pos.y += Mathf.Lerp(0, up, deltaTime);
				trans.localPosition = pos;
				
				deltaTime += Time.deltaTime * speed;
				
				yield return null;
			}
			
			trans.localPosition = init_pos;
			flags[type] = false;
		}
		yield return null;
	}
}

/*
 * Setup either shows a message at once or queues it while one is running. Update waits one second,
 * then shifts the label left by speed each frame until its right edge passes -0.7. It then loads
 * the next queued message or, when the queue is empty, clears the text and hides the board.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Scrolls queued messages horizontally across a board, one after another.
/// </summary>
public class UIMarquee : MonoBehaviour
{
	public float speed = 0.01f;
	public Vector3 initPos = new Vector3(0,0,0);
	public UIButton board;

	private Transform myTransform;
	/// <summary>
	/// Stays true from the first Setup until the queue empties, so later Setup calls are queued
	/// instead of replacing the visible text.
	/// </summary>
	private bool isStart = false;
	private bool isMove = false;
	private float waitTime;
	private ArrayList messageList = new ArrayList();
	private SpriteText label;

	void Awake()
	{
		myTransform = transform;
		if( label == null )
		{
			label = GetComponent<SpriteText>();
		}
	}

	// Use this for initialization
	void Start ()
	{
		if( board != null )
		{
			board.Hide(true);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (isMove)
		{
			Vector3 pos = myTransform.localPosition;
			// Speed is applied per frame, not scaled by Time.deltaTime.
			pos.x -= speed;
			myTransform.localPosition = pos;
			
			// For a label 3 units wide at x = -3.8, the sum is -0.8, which ends this pass.
			if (pos.x + label.TotalWidth < -0.7f)
			{
				if (messageList.Count > 0)
				{
					label.Text = (string)messageList[0];
					myTransform.localPosition = initPos;
					waitTime = 1.0f;
					isMove = false;
					messageList.RemoveAt(0);
				}
				else
				{
					messageList.Clear();
					label.Text = string.Empty;
					isMove = false;
					isStart = false;
					if (board != null)
					{
						board.Hide(true);
					}
				}
			}
		}
		else
		{
			if (waitTime > 0)
			{
				waitTime -= Time.deltaTime;
				// When the one-second pause runs out, scrolling resumes on the next frame.
				if (waitTime < 0.0f)
				{
					isMove = true;
				}
			}
		}
	}

	public void Setup(string mes)
	{
		// Newlines become spaces so the message scrolls as one line.
		mes = mes.Replace('\n',' ');
		if (isStart)
		{
			messageList.Add(mes);
		}
		else
		{
			label.Text = mes;
			myTransform.localPosition = initPos;
			if (board != null)
			{
				board.Hide(false);
			}
			waitTime = 1.0f;
			isStart = true;
		}
	}
	
	public void Hide(bool isHidden)
	{
		if( label != null )
		{
			label.Hide(isHidden);
		}
	}
}

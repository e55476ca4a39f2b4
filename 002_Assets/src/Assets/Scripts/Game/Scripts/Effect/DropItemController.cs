/*
 * Moves a dropped-item sprite from a start point to a target along a downward-opening parabola,
 * then runs a completion callback and destroys its GameObject. InitSetting must be called after
 * Awake to choose the sprite, fit the curve and start the motion.
 */
using UnityEngine;

public class DropItemController : MonoBehaviour
{
	private tk2dSprite		sprite;
	private bool			isSetting;
	private Vector3			target = new Vector3(0.0f, 0.0f, 0.0f);
	private Transform		myTransform;

	private float			a = 1.0f;
	private float			b = 0.0f;
	private float			c = 0.0f;
	private System.Action	whenEnd;
	private bool			toLeft = false;

	void Awake()
	{
		myTransform = this.transform;

		if (this.sprite == null)
		{
			this.sprite = myTransform.GetComponent<tk2dSprite>();
		}
	}

	public	void	InitSetting(string spriteName, Vector3 startPos, Vector3 targetPos, System.Action whenEnd_)
	{
		this.sprite.spriteId = this.sprite.GetSpriteIdByName(spriteName);

		this.toLeft = targetPos.x < startPos.x;

		startPos.z -= 1;

		myTransform.position = startPos;

		Vector3	s = myTransform.position;
		this.target = targetPos;
		Vector3	p = this.target;
		this.a = -3.0f;
		// Solves for b and c so that y = a·x² + b·x + c passes through both points with a fixed at
		// -3. For example, start (0,0) and target (1,0) give b = 3 and c = 0, peaking at 0.75
		// halfway. Start and target x must differ, or this divides by zero.
		this.b = ((s.y - p.y) - a * s.x * s.x + a * p.x * p.x ) / (s.x - p.x);
		this.c = s.y - a * s.x * s.x - b * s.x;

		this.whenEnd = whenEnd_;

		this.isSetting = true;
	}

	void Update()
	{
		if (this.isSetting)
		{
			float	speed = 0.5f;
			Vector3	pos = myTransform.position;
			Vector3	p = this.target;

			// y is evaluated at the x from before this frame's step, so height lags x by one
			// frame; x advances 0.5 units per second.
			pos.y = func(pos.x, a, b, c);
			pos.x = Mathf.MoveTowards(pos.x, p.x, speed * Time.deltaTime);

			myTransform.position = pos;

			if ((this.toLeft && pos.x <= p.x) ||
				(!this.toLeft && p.x <= pos.x))
			{
				this.DestroyObject();
			}
		}
	}
	
	float func(float x, float a, float b, float c)
	{
		return (a * x * x + b * x + c);
	}

	void DestroyObject()
	{
		if (this.whenEnd != null)
		{
			this.whenEnd();
		}

		Destroy(this.gameObject);
	}
}

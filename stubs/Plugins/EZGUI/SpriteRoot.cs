// Stand-in for EZ GUI's SpriteRoot: a sprite's size, colour and hidden state; nothing is drawn.
using UnityEngine;

public abstract class SpriteRoot : MonoBehaviour
{
	public float width;
	public float height;
	public Color color = Color.white;
	[SerializeField]
	protected bool hidden;

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public virtual void SetColor(Color c)
	{
		color = c;
	}

	public void Setup(float w, float h)
	{
		width = w;
		height = h;
	}

	public virtual void Hide(bool tf)
	{
		hidden = tf;
	}

	public bool IsHidden()
	{
		return hidden;
	}
}

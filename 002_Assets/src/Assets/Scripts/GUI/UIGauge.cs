// The game's own gauge: a 0..1 value with its colour and hidden state; nothing is drawn.
using UnityEngine;

public class UIGauge : MonoBehaviour
{
	public Color color = Color.white;

	[SerializeField]
	private float value;

	[SerializeField]
	private bool hidden;

	public float Value
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}

	// With nothing drawn there is no slide of the bar to skip: the value is simply set.
	public void SetValueImmediately(float v)
	{
		Value = v;
	}

	public void Hide(bool isHidden)
	{
		hidden = isHidden;
	}

	public bool IsHidden()
	{
		return hidden;
	}
}

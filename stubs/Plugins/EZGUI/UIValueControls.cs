// Stand-in for EZ GUI's UIProgressBar, UISlider and UITextField: they hold their value or text; Slide/Commit stand for a player's drag or typing.
using UnityEngine;

public class UIProgressBar : AutoSpriteControlBase
{
	[SerializeField]
	float value;

	public float Value
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}
}

public class UISlider : AutoSpriteControlBase
{
	[SerializeField]
	float value;

	public float Value
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}

	protected override void Activated()
	{
	}

	public void Slide(float to)
	{
		if (Responds)
		{
			Value = to;
			RaiseValueChanged();
			InvokeMethod();
		}
	}
}

public class UITextField : AutoSpriteControlBase
{
	public int maxLength;
	public bool customKeyboard = true;

	protected override void Activated()
	{
	}

	// The keyboard closes on what the player typed: the text is kept (cut to maxLength), then the delegates and methodToInvoke run.
	public void Commit(string typed)
	{
		if (!Responds)
		{
			return;
		}
		text = maxLength > 0 && typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
		RaiseValueChanged();
		InvokeMethod();
	}
}

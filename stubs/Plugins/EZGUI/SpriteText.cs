// Stand-in for EZ GUI's SpriteText: a label's text, colour, size, anchor and hidden state; nothing is drawn.
using System.Text.RegularExpressions;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos
	{
		Upper_Left,
		Upper_Center,
		Upper_Right,
		Middle_Left,
		Middle_Center,
		Middle_Right,
		Lower_Left,
		Lower_Center,
		Lower_Right
	}

	public string text = string.Empty;
	public Color color = Color.white;
	public float characterSize = 1f;
	public Anchor_Pos anchor = Anchor_Pos.Upper_Left;
	public TextAsset font;
	public Material fontMaterial;
	[SerializeField]
	bool hidden;

	public string Text
	{
		get { return text; }
		set { text = value ?? string.Empty; }
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public void SetFont(TextAsset newFont, Material newMaterial)
	{
		font = newFont;
		fontMaterial = newMaterial;
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}

	public void SetAnchor(Anchor_Pos a)
	{
		anchor = a;
	}

	public void Hide(bool tf)
	{
		hidden = tf;
	}

	public bool IsHidden()
	{
		return hidden;
	}

	// Frees the label's mesh: with nothing drawn, only the text goes.
	public void Delete()
	{
		text = string.Empty;
	}

	// Width of the longest line, colour tags left out, each character taken as half the character size wide.
	public float TotalWidth
	{
		get
		{
			int longest = 0;
			foreach (string line in Regex.Replace(text, @"\[#[0-9A-Fa-f]{6,8}\]", string.Empty).Split('\n'))
			{
				longest = Mathf.Max(longest, line.Length);
			}
			// EZ GUI measures each glyph from the font. This estimate ignores the font, so the
			// widths can differ.
			return longest * characterSize * 0.5f;
		}
	}
}

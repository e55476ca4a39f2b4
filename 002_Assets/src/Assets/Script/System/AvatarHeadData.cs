/*
 * Head part whose RGBColor becomes the avatar's skin colour in AvatarData.SetupParts.
 */
using UnityEngine;

public class AvatarHeadData : AvatarPartsData
{
	private Color32 rgbColor = new Color32();

	public AvatarHeadData()
	{}

	public Color32 RGBColor
	{
		set{ rgbColor = value; }
		get{ return rgbColor; }
	}
}

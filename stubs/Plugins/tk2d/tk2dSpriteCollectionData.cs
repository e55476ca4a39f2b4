// Stand-in for 2D Toolkit's tk2dSpriteCollectionData: the list of sprite names; a name asked for the first time gets the next id.
using System.Collections.Generic;

public class tk2dSpriteCollectionData : UnityEngine.Object
{
	public List<string> spriteNames = new List<string>();

	public int GetSpriteIdByName(string name)
	{
		int id = spriteNames.IndexOf(name);
		if (id < 0)
		{
			id = spriteNames.Count;
			spriteNames.Add(name);
		}
		return id;
	}
}

/*
 * Stores one name entry: its Japanese, English and Korean spellings, its ID, an int array Range
 * and a NameCul string. Nothing here checks or interprets these values; the class only holds them,
 * and Range is kept by reference.
 */
using UnityEngine;

public class AvatarName
{
	private string nameJPN;
	private string nameENG;
	private string nameKOR;

	private string nameId;

	private int[] range;
	private string nameCul;

	public AvatarName()
	{ }

	public string NameJPN
	{
		set{ nameJPN = value; }
		get{ return nameJPN; }
	}

	public string NameENG
	{
		set{ nameENG = value; }
		get{ return nameENG; }
	}

	public string NameKOR
	{
		set{ nameKOR = value; }
		get{ return nameKOR; }
	}

	public string NameId
	{
		set{ nameId = value; }
		get{ return nameId; }
	}

	public int[] Range
	{
		set{ range = value; }
		get{ return range; }
	}

	public string NameCul
	{
		set{ nameCul = value; }
		get{ return nameCul; }
	}
}

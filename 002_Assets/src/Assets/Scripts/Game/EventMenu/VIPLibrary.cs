/*
 * Builds an AvatarData for every row of "VIPDataTable", keyed by the table's row key, and keeps
 * them in a static dictionary that GetData searches by avatar ID, returning null for unknown IDs.
 * Each row supplies names per language, body-part, decoration and weapon sprite IDs, four industry
 * stats, a craziness maximum and an RGB skin color. Load must run before lookups.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// VIPの情報を格納するライブラリ
/// </summary>
public class VIPLibrary : MonoBehaviour
{
	public	 static	Dictionary<string, AvatarData>	dataList 					= new Dictionary<string, AvatarData>();
	
	public void Load()
	{
		Hashtable table = BriterenDataTableManager.Instance.GetTable("VIPDataTable");
		
		foreach( string key in table.Keys)
		{
			Hashtable data = (Hashtable)table[key];
			AvatarData newAvatarData = new AvatarData();
			// The row key serves as both AvatarId and LastNameId.
			newAvatarData.AvatarId 		= key;
			newAvatarData.AvatarType	= 2; // VIP
			newAvatarData.AvatarNameJ 	= data["mTextJ"].ToString();
			newAvatarData.AvatarNameE 	= data["mTextE"].ToString();
			// mTextK, like mBodyR below, is optional; when it is absent the field keeps whatever a
			// new AvatarData holds.
			if (data.ContainsKey("mTextK"))
			{
				newAvatarData.AvatarNameK 	= data["mTextK"].ToString();
			}
			newAvatarData.HeadId 		= data["mHead"].ToString();
			// The direct (int) casts need the table to hold boxed ints for mSex, the stat columns
			// and mSkin; any other stored type throws InvalidCastException.
			newAvatarData.Gender 		= (int)data["mSex"];
			newAvatarData.BodyId 		= data["mBody"].ToString();
			newAvatarData.BodyId2 		= data["mBody2"].ToString();
			if(data.ContainsKey("mBodyR"))
			{
				newAvatarData.BodyIdReverse	= data["mBodyR"].ToString();
			}
			newAvatarData.LeftArmId 	= data["mArmL"].ToString();
			newAvatarData.LeftArmId2	= data["mArmL2"].ToString();
			newAvatarData.RightArmId 	= data["mArmR"].ToString();
			newAvatarData.RightArmId2	= data["mArmR2"].ToString();
			newAvatarData.LeftLegId 	= data["mLegL"].ToString();
			newAvatarData.LeftLegId2	= data["mLegL2"].ToString();
			newAvatarData.RightLegId 	= data["mLegR"].ToString();
			newAvatarData.RightLegId2	= data["mLegR2"].ToString();
			newAvatarData.DecoB 		= data["mDecoB"].ToString();
			newAvatarData.DecoH 		= data["mDecoH"].ToString();
			newAvatarData.WeaponL		= data["mWeaponL"].ToString();
			newAvatarData.WeaponR		= data["mWeaponR"].ToString();
			newAvatarData.Food 			= (int)data["mFood"];
			newAvatarData.Entertainment = (int)data["mEnter"];
			newAvatarData.Service		= (int)data["mService"];
			newAvatarData.Retail 		= (int)data["mRetail"];
			newAvatarData.MaxCraziness 	= (int)data["mCrazy"];
			// This runs only after Food, Entertainment, Service and Retail have all been assigned.
			newAvatarData.DecideFavoriteIndustry();
			newAvatarData.LastNameId 	= key;
			newAvatarData.FirstNameId 	= string.Empty; // VIPは姓ごと名前を持っているので名は空白に
			// Each channel must parse as a byte from 0 to 255, or byte.Parse throws. Alpha is
			// fixed at fully opaque, so for example mR 200, mG 150 and mB 120 give
			// Color32(200,150,120,255).
			Color32 color =  new Color32(byte.Parse(data["mR"].ToString()),
										 				   byte.Parse(data["mG"].ToString()),
										 				   byte.Parse(data["mB"].ToString()),
										 				   255);
			newAvatarData.SkinColor		= color;
			newAvatarData.IsBody2SkinColor	= (int)data["mSkin"];
			
			dataList.Add(key, newAvatarData);
		}
	}
			
	/// <summary>
	/// データの取得
	/// </summary>
	/// <param name="avatarId">アバターのID</param>
	public static AvatarData GetData(string avatarId)
	{
		if (dataList.ContainsKey(avatarId))
		{
			return dataList[avatarId];
		}
		
		return null;
	}
}

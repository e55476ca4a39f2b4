using UnityEngine;

// レイドスキル名クラス
public class RaidSkillName : AvatarName
{
}

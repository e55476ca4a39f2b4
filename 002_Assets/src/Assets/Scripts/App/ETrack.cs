// The game's own BGM track index into ApplicationDataManager.BGMClips.
public enum ETrack
{
	eMainBGM,
	eBattleBGM,
}

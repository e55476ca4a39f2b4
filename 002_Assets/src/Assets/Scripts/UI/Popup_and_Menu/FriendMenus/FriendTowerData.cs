// フレンドの塔 (サーバーのフレンド一覧・申請、SNSの友達)
public class FriendTowerData
{
	/// <summary>
	/// Every string starts empty rather than null, so the rows can test them with IsNullOrEmpty.
	/// </summary>
	public string FriendUid = string.Empty;
	public string FriendName = string.Empty;
	public string FriendType = string.Empty;
	public string TowerCode = string.Empty;
	/// <summary>
	/// A row shows this number followed by "F".
	/// </summary>
	public int FloorNum;
	public string FacebookId = string.Empty;
	public string FacebookName = string.Empty;
	public string TwitterId = string.Empty;
	public string TwitterName = string.Empty;
}

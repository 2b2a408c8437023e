/// <summary>
/// Groups three unsigned integer key constants for master data tables.
/// </summary>
public class MasterData_SKV
{
	/// 【】の追加先共通テーブル
	public const uint SVK_LocalizedTextInfo = 234645042;

	/// アバターマスタデータ.
	public const uint SVK_AvatarInfo = 2122685118;

	/// クエスト情報.
	public const uint SVK_QuestInfo = 1179396505;
}

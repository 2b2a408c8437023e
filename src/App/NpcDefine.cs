/*
 * Defines NPC approach and kind enums and maps each kind to a display name.
 */
namespace App {
	/// <summary>
	/// NPC定義.
	/// </summary>
	public class NpcDefine {
		public enum eApproach{
			NEAR,FAR,
		}

		/// <summary>
		/// 種類.
		/// </summary>
		public enum eType{
			COMODO,DRONE,WALKER,
		}

		/// <summary>
		/// Indexed by eType value, so entries must stay in enum order.
		/// </summary>
		private static readonly string[] NpcName = new string[]{
			"コモドドラゴン","ドローン","歩行型ドローン",
		};
		public static string GetNpcName(eType type){
			return NpcName[(int)type];
		}
	}
}

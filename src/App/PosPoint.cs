using UnityEngine;

namespace App
{
	/// <summary>
	/// A point placed in a scene (its transform gives the place).
	/// </summary>
	public class PosPointBase : MonoBehaviour
	{
		public Vector3 Position { get { return transform.position; } }
		public Quaternion Rotation { get { return transform.rotation; } }
		/// <summary>Facing around the Y axis in degrees.</summary>
		public float Angle { get { return transform.eulerAngles.y; } }
	}

	/// <summary>
	/// A stage point (respawn, drop, item, NPC, practice ...); StageObjectManager sorts them by PosType.
	/// </summary>
	public class PosPoint : PosPointBase
	{
		public enum ePosType
		{
			RESPAWN,
			DROP_GOODS,
			POP_ITEM,
			DROP_CHIPCONV,
			NPC_RESPAWN,
			NPC_ROUTE,
			PRACTICE,
		}

		public enum RespawnTagType
		{
			NONE,
			CHARACTER_APPERANCE,
		}

		public ePosType PosType;
		public RespawnTagType RespawnType;
		public bool UseSolo;
		public bool UseTeam;
		public int TeamId;
		/// <summary>Radius around the point (NPC spawn, practice area).</summary>
		public float Range;
		/// <summary>Practice message key.</summary>
		public string Keyword;
		/// <summary>Set while the player is inside the practice area.</summary>
		public bool IsUse { get; set; }
	}
}

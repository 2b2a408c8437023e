using UnityEngine;

namespace App
{
	/// <summary>
	/// The loaded stage: answers the ground material under a point from the GroundAttr volumes that
	/// the stage places (a GroundAttr-layer collider whose name starts with the material's name).
	/// </summary>
	public class StageScene : LocalSystem<StageScene>
	{
		/// <summary>
		/// The material under pos, looking down at most distance; NONE when nothing is there.
		/// </summary>
		public GroundAttr.eType FetchGroundAttr(Vector3 pos, float distance)
		{
			RaycastHit hit;
			if (!Physics.Raycast(pos + Vector3.up * 0.1f, Vector3.down, out hit, distance, ObjectLayerMask.GroundAttr))
			{
				return GroundAttr.eType.NONE;
			}
			string name = hit.collider.gameObject.name.ToUpperInvariant();
			foreach (GroundAttr.eType type in System.Enum.GetValues(typeof(GroundAttr.eType)))
			{
				if (name.StartsWith(type.ToString()))
				{
					return type;
				}
			}
			return GroundAttr.eType.NONE;
		}
	}
}

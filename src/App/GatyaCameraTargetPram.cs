/*
 * Serializable pair of a target node name and a four-component offset.
 */
using UnityEngine;

namespace App
{
	#region Struct
	[System.Serializable]
	public class GatyaCameraTargetPram
	{
		public string			TargetNodeName;
		public Vector4			TargetOffsetPosRot;
	}
	#endregion Struct
}

/*
 * Scene-level owner of one VectorField built in Start with size 20, giving 40 × 40 cells over
 * world ±80. It steps the field in LateUpdate and forwards every setter and query to it.
 */
using UnityEngine;


namespace App
{
	public class VectorFieldManager : LocalSystem<VectorFieldManager>
	{
		private const int FieldSize = 20;
		private VectorField vfield;
		public bool mDebugDraw = false;

		private void Start ()
		{
			vfield = new VectorField (FieldSize, FieldSize);
		}

		/// <summary>
		/// LateUpdate follows all Update calls, so pushes queued during Update are applied in the
		/// same frame.
		/// </summary>
		private void LateUpdate ()
		{
			vfield.Update ();
		}

		public void SetConstantVec (Vector2 vec)
		{
			vfield.ConstantVec = vec;
		}

		public Vector2 GetConstantVec ()
		{
			return vfield.ConstantVec;
		}

		public void SetStandardPos (Vector2 pos)
		{
			vfield.StandardPos = pos;
		}

		public void AddVecField (float posX, float posY, Vector2 vec, float rad)
		{
			vfield.AddVecField (posX, posY, vec, rad);
		}

		public void AddPointField (float posX, float posY, float pow, float rad)
		{
			vfield.AddPointField (posX, posY, pow, rad);
		}

		public Vector2 GetVector (float posX, float posY)
		{
			return vfield.GetVector (posX, posY);
		}

		private void OnDrawGizmos ()
		{
			DebugDraw();
		}

		private void DebugDraw ()
		{
			// vfield is null until Start has run.
			if (mDebugDraw && vfield != null) {
				vfield.DebugDraw ();
			}
		}
	}
}

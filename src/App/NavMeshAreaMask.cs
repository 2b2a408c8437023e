using UnityEngine;

namespace App
{
	static class NavMeshAreaMask
	{
		public static int Everything { private set; get; }
		public static int Nothing { private set; get; }
		public static int Walkable { private set; get; }
		public static int NotWalkable { private set; get; }
		public static int Jump { private set; get; }
		public static int Air { private set; get; }
		public static int Hover { private set; get; }
		
		/// <summary>
		/// Both classes initialise BeforeSceneLoad, and their relative order is not guaranteed, so
		/// the area indices are initialised here first.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		public static void Initialize()
		{
			NavMeshAreas.Initialize();
			Everything = -1;
			Nothing =0;
			// Area index 3 gives mask 1 << 3 = 8.
			Walkable = 1 << NavMeshAreas.Walkable;
			NotWalkable = 1 << NavMeshAreas.NotWalkable;
			Jump = 1 << NavMeshAreas.Jump;
			Air = 1 << NavMeshAreas.Air;

			// A hovering agent can move over both Walkable and Air areas.
			Hover = Walkable | Air;
		}
	}
}

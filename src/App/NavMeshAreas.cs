/*
 * Looks up navmesh area indices by name once before the first scene loads and keeps them in
 * read-only static properties.
 */
using UnityEngine;

namespace App
{
	static class NavMeshAreas
	{
		public static int Walkable { private set; get; }
		public static int NotWalkable { private set; get; }
		public static int Jump { private set; get; }
		public static int Air { private set; get; }
		
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		public static void Initialize()
		{
			// A name with no matching area gives -1.
			Walkable = NavMesh.GetAreaFromName("Walkable");
			NotWalkable = NavMesh.GetAreaFromName("Not Walkable");
			Jump = NavMesh.GetAreaFromName("Jump");
			Air = NavMesh.GetAreaFromName("Air");
		}
	}
}

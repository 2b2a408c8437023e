/*
 * Resolves layer names to layer indices before the first scene loads and keeps them in read-only
 * static properties, which ObjectLayerMask turns into bit masks.
 */
using UnityEngine;

namespace App
{
	static class ObjectLayer
	{
		public static int Default { private set; get; }
		public static int IgnoreRayCast { private set; get; }
		public static int UI { private set; get; }
		
		public static int Map { private set; get; }
		public static int Character { private set; get; }
		public static int CharacterBody { private set; get; }
		public static int MapObject { private set; get; }
		public static int GroundAttr { private set; get; }
		public static int HideWall { private set; get; }
		public static int CharacterNav { private set; get; }
		public static int Granade{ private set; get; }
		
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		public static void Initialize()
		{
			// NameToLayer returns -1 for a name not defined in the project's layer settings, so a
			// missing layer shows up here as -1 rather than as an error.
			Default = LayerMask.NameToLayer("Default");
			IgnoreRayCast = LayerMask.NameToLayer("Ignore Raycast");
			UI = LayerMask.NameToLayer("UI");
			
			Map = LayerMask.NameToLayer("Map");
			Character = LayerMask.NameToLayer("Character");
			CharacterBody = LayerMask.NameToLayer("CharacterBody");
			MapObject = LayerMask.NameToLayer("MapObject");
			GroundAttr = LayerMask.NameToLayer("GroundAttr");
			HideWall = LayerMask.NameToLayer("HideWall");
			CharacterNav = LayerMask.NameToLayer("CharacterNav");
			Granade = LayerMask.NameToLayer("Granade");
		}
	}
}

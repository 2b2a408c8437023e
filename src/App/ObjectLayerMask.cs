/*
 * Turns the layer indices from ObjectLayer into single-bit masks for physics queries, and adds
 * all-bits and no-bits masks and a combined Attackable mask.
 */
using UnityEngine;

namespace App
{
	static class ObjectLayerMask
	{
		public static int Everything { private set; get; }
		public static int Nothing { private set; get; }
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
		public static int Granade { private set; get; }
		
		public static int Attackable { private set; get; }
		
		/// <summary>
		/// Both classes initialise BeforeSceneLoad, and their relative order is not guaranteed, so
		/// the layer indices are initialised here first.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		public static void Initialize()
		{
			ObjectLayer.Initialize();
			Everything = -1;
			Nothing =0;
			// Each mask is 1 shifted left by the layer index, so layer 8 gives 256. An index of -1
			// shifts by 31, because C# masks int shift counts to five bits, and gives
			// int.MinValue.
			Default = 1 << ObjectLayer.Default;
			IgnoreRayCast = 1 << ObjectLayer.IgnoreRayCast;
			UI = 1 << ObjectLayer.UI;

			Map = 1 << ObjectLayer.Map;
			Character = 1 << ObjectLayer.Character;
			CharacterBody = 1 << ObjectLayer.CharacterBody;
			MapObject = 1 << ObjectLayer.MapObject;
			GroundAttr = 1 << ObjectLayer.GroundAttr;
			HideWall = 1 << ObjectLayer.HideWall;
			CharacterNav = 1 << ObjectLayer.CharacterNav;
			Granade = 1 << ObjectLayer.Granade;
			
			// Every bit is set except those of the MapObject and HideWall layers, so all other
			// layers, including undefined ones, count as attackable.
			Attackable = ~(MapObject|HideWall);
		}
	}
}

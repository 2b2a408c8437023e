// Stand-in for SmartBeat (crash-report SDK): no crash-report service here; Init starts nothing.
using UnityEngine;

namespace SmartBeat
{
	public class SmartBeatBehaviour : MonoBehaviour
	{
		public static void Init() { }
	}
}

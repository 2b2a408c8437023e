/*
 * Declares AppDebugSystem as a LocalSystem of itself, adding no members.
 */
using UnityEngine;

namespace App {
	public class AppDebugSystem : LocalSystem<AppDebugSystem> {
	}
}

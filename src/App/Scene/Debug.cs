/*
 * Empty subclass of AppDebug.Debug, so Debug in App.Scene resolves here.
 */
using System;
using UnityEngine;
using Object = System.Object;
namespace App.Scene {
	public class Debug : AppDebug.Debug {

	}
}

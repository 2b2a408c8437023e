/*
 * Empty subclass of AppDebug.Debug, so Debug in namespace App resolves here.
 */
using System;
using UnityEngine;
using Object = System.Object;
namespace App {
	public class Debug : AppDebug.Debug {

	}
}

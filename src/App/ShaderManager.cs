/*
 * Empty singleton component that Unity also runs in edit mode, through ExecuteInEditMode.
 */
using UnityEngine;
using App;

namespace App
{
	[ExecuteInEditMode]
	public class ShaderManager : LocalSystem<ShaderManager>
	{
	}
}

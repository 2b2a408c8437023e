using UnityEngine;

namespace UnityEngine.UI
{
	/// <summary>
	/// CSpace
	/// </summary>
	public enum CSpace
	{
		/// <summary>	
		/// Canvas Space
		/// </summary>
		Anchored,
		/// <summary>
		/// World Space
		/// </summary>
		World,
		/// <summary>
		/// Local Space
		/// </summary>
		Local
	}
}

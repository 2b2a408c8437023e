using UnityEngine;

namespace App
{
	/// <summary>
	/// Shows the object by playing the named Animator state.
	/// </summary>
	public class SimpleVisible : MonoBehaviour
	{
		public string AnmName;

		/// <summary>Activates the object and plays AnmName from its start.</summary>
		public void VisibleChange()
		{
			gameObject.SetActive(true);
			Animator anm = GetComponent<Animator>();
			if (null != anm && !string.IsNullOrEmpty(AnmName))
			{
				anm.Play(AnmName, 0, 0f);
			}
		}
	}
}

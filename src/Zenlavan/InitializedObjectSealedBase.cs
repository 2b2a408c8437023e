using UnityEngine;

namespace Zenlavan
{
	/// <summary>
	/// Base of InitializedObjectBase, which seals Awake so that subclasses initialize through
	/// initializeObject instead.
	/// </summary>
	public abstract class InitializedObjectSealedBase : MonoBehaviour
	{
		protected abstract void Awake();
	}
}

namespace App.CrossPlatformInput
{
	using UnityEngine;

	/// <summary>
	/// An on-screen button (after Standard Assets' ButtonHandler): presses and releases the virtual
	/// button Name of the battle's CrsInputManager.
	/// </summary>
	public class ButtonHandler : MonoBehaviour
	{
		public string Name;

		public void SetDownState()
		{
			if (null != LocalSystem<CrsInputManager>.Instance)
			{
				LocalSystem<CrsInputManager>.Instance.SetButtonDown(Name);
			}
		}

		public void SetUpState()
		{
			if (null != LocalSystem<CrsInputManager>.Instance)
			{
				LocalSystem<CrsInputManager>.Instance.SetButtonUp(Name);
			}
		}
	}
}

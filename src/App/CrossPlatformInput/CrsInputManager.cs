namespace App.CrossPlatformInput
{
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// The battle's virtual input (after Standard Assets' CrossPlatformInputManager): named buttons
	/// pressed and released by the on-screen buttons, and named axes set by the pads. A button is
	/// "down" on the frame after its press and "up" on the frame after its release, as in Unity.
	/// </summary>
	public class CrsInputManager : LocalSystem<CrsInputManager>
	{
		private class VirtualButton
		{
			public bool pressed;
			public int lastPressedFrame = -5;
			public int releasedFrame = -5;
		}

		private Dictionary<string, VirtualButton> m_Buttons = new Dictionary<string, VirtualButton>();
		private Dictionary<string, float> m_Axes = new Dictionary<string, float>();

		private VirtualButton Button(string name)
		{
			VirtualButton button;
			if (!m_Buttons.TryGetValue(name, out button))
			{
				button = new VirtualButton();
				m_Buttons.Add(name, button);
			}
			return button;
		}

		/// <summary>Presses the named button (a press while held is ignored).</summary>
		public void SetButtonDown(string name)
		{
			VirtualButton button = Button(name);
			if (button.pressed)
			{
				return;
			}
			button.pressed = true;
			button.lastPressedFrame = Time.frameCount;
		}

		/// <summary>Releases the named button.</summary>
		public void SetButtonUp(string name)
		{
			VirtualButton button = Button(name);
			button.pressed = false;
			button.releasedFrame = Time.frameCount;
		}

		/// <summary>Held now.</summary>
		public bool GetButton(string name)
		{
			return Button(name).pressed;
		}

		/// <summary>Pressed on the previous frame.</summary>
		public bool GetButtonDown(string name)
		{
			return Button(name).lastPressedFrame - Time.frameCount == -1;
		}

		/// <summary>Released on the previous frame.</summary>
		public bool GetButtonUp(string name)
		{
			return Button(name).releasedFrame - Time.frameCount == -1;
		}

		/// <summary>Sets the named axis (-1..1).</summary>
		public void SetAxis(string name, float value)
		{
			m_Axes[name] = value;
		}

		/// <summary>The named axis; 0 when never set.</summary>
		public float GetAxis(string name)
		{
			float value;
			return m_Axes.TryGetValue(name, out value) ? value : 0f;
		}
	}
}

// Stand-in for Unity Standard Assets CrossPlatformInput (the game's modified TouchPad and ButtonHandler): the pad keeps its tuning values; the button presses the named virtual button of the game's input manager.
using System;
using UnityEngine;

namespace App.CrossPlatformInput
{
	public class TouchPad : MonoBehaviour
	{
		public enum ControlStyle { Absolute, Relative, Swipe }

		public ControlStyle controlStyle = ControlStyle.Absolute;
		public float XRate = 1f, YRate = 1f, Xsensitivity = 1f, Ysensitivity = 1f, XMax = 1f, YMax = 1f;
	}

	public class ButtonHandler : MonoBehaviour
	{
		public string Name;

		public void SetDownState() { Send("SetButtonDown"); }
		public void SetUpState() { Send("SetButtonUp"); }

		// The virtual buttons live in the game's own App.CrossPlatformInput.CrsInputManager (assembly Game, not referenced here).
		void Send(string method)
		{
			Type t = Type.GetType("App.CrossPlatformInput.CrsInputManager, Game");
			var mgr = t == null ? null : FindObjectOfType(t) as Component;
			if (mgr != null) mgr.SendMessage(method, Name);
		}
	}
}

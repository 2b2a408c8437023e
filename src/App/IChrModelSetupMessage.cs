using UnityEngine.EventSystems;

namespace App
{
	/// <summary>
	/// Sent by ChrModelCtrl (ExecuteEvents) to its parent object when the model setup ends.
	/// </summary>
	public interface IChrModelSetupMessage : IEventSystemHandler
	{
		void OnModelSetupPreEnd();
		void OnModelSetupEnd();
	}
}

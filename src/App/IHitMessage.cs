using UnityEngine.EventSystems;

namespace App
{
	/// <summary>
	/// Hit messages sent through ExecuteEvents: a contact is registered (OnRegistHitNode), then the attacker (OnAtkExec) and the one hit (OnHitExec, OnDamageExec) are told.
	/// </summary>
	public interface IHitMessage : IEventSystemHandler
	{
		void OnAtkExec(HitInfo hitInfo);
		void OnHitExec(DamegeInfo damageInfo);
		void OnDamageExec(DamegeInfo damageInfo);
		void OnRegistHitNode(HitInfo hitInfo);
	}
}

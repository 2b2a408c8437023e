using UnityEngine;

namespace App
{
	/// <summary>
	/// A hit handed to the one struck: who attacked (object and character), the attack's work and the contact.
	/// </summary>
	public class DamegeInfo
	{
		public GameObject mOwner;
		public CharacterCore mOwnerChr;
		public AttackWork mAttackWork;
		public AppCollision.HIT_RESULT mResult;
	}
}

using UnityEngine;

namespace App
{
	/// <summary>
	/// The name plates over the other players; holds the rank icons (first place at 0).
	/// </summary>
	public class NameDPUICtrl : MonoBehaviour
	{
		public Sprite[] rankingSprite = new Sprite[0];
	}
}

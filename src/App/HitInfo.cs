namespace App
{
	/// <summary>
	/// One contact found by the hit check: the attacking and the struck collision entries and where they met.
	/// </summary>
	public class HitInfo
	{
		public CollisionInfo mAtkColInfo;
		public CollisionInfo mDefColInfo;
		public AppCollision.HIT_RESULT mResult;
	}
}

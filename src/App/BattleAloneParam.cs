/*
 * Holds battle tuning values as plain public fields; npcRespawnTime defaults to 10.
 */
namespace App
{
	public class BattleAloneParam : LocalParamBase
	{
		public string bdThreshold = null;
		public string tcNum = null;
		public float itemRepopTime = 0f;
		public float bdFromDmg = 0f;
		public float bdFromAtk = 0f;
		public float npcRespawnTime = 10f;
}
}

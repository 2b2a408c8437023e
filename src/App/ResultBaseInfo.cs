using System.Collections.Generic;

namespace App
{
	/// <summary>
	/// What the result screens show of a finished battle: the stage, why it ended and every player's line.
	/// </summary>
	public class ResultBaseInfo
	{
		public string mapName = string.Empty;
		public EndReason endReason = EndReason.None;
		public bool isTeamBattle = false;
		public List<BattleResultInfo> resultInfo = new List<BattleResultInfo>();
	}
}

namespace App
{
	/// <summary>
	/// One player's line in the battle result: who (chrInfo), rank, points, chips, c-data and deaths.
	/// </summary>
	public class BattleResultInfo
	{
		/// <summary>The player the line is about.</summary>
		public class ChrInfo
		{
			public int uniqueId = -1;
			public int teamId = -1;
			public string gameUserId = string.Empty;
			public string userName = string.Empty;
			public int userStage = 0;
		}

		public ChrInfo chrInfo = new ChrInfo();
		public int rank;
		public int point;
		public int chip;
		public int cdata;
		public int death;
		public RankReason reason;
		/// <summary>The own character's line.</summary>
		public bool isMine;
	}
}

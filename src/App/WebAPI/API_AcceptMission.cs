/*
 * Web API call that sends one mission ID to the AcceptMission endpoint and gets back a result
 * holding a single bool. The constructor with arguments stores the ID and the callbacks, and
 * setRequestParam adds the ID after the base parameters.
 */
using System;

namespace App.WebAPI
{
    public class API_AcceptMission : API_Base<API_AcceptMission.ResultList>
    {
        string m_AchieveId = null;

        public struct ERR
        {
            public const int _ERR00 = 270001;
            public const int _ERR01 = 270002;
            public const int _ERR02 = 270003;
        }

        public API_AcceptMission()
        { }

        public API_AcceptMission(string missionID, Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError)
		{
		    m_AchieveId = missionID;

			OnComplete = cbComplete;
			OnError = cbError;
		}

		public override string APIName { get { return "AcceptMission"; } }

		protected override void setRequestParam(Zenlavan.WebAPI.APIRequest request)
		{
			base.setRequestParam(request);
			// The stored string is sent as-is under mission_ids; the parameterless constructor
			// leaves it null.
			request.SetParam("mission_ids", m_AchieveId);
		}

        [Serializable]
        public class ResultData
        { }

        [Serializable]
        public class ResultList
        {
            public bool dataList;
        }
    }
}

using System;
using System.Collections;
using UnityEngine;
using Zenlavan;
using Zenlavan.WebAPI;
using Zenlavan.WebAPI.Request;

namespace App
{
	/// <summary>
	/// The game's master tables: registered with MasterDataManager, first read from their cache
	/// files, then requested from the server ("Get&lt;table&gt;", with the held version; the server
	/// answers new crypted data, which is cached, or same_version).
	/// </summary>
	public class AppMasterDataManager : SingletonGO<AppMasterDataManager>, IAPIResponseNotification
	{
		static readonly Type[] Tables =
		{
			typeof(MstAvatar), typeof(MstAward), typeof(MstBattleRule), typeof(MstCase),
			typeof(MstCostumeExpUp), typeof(MstCostumeLevelUp), typeof(MstCostumePoint), typeof(MstGlobalSetting),
			typeof(MstItem), typeof(MstHustleSuccess), typeof(MstMainMenu), typeof(MstMissionReward),
			typeof(MstRankingEventScore), typeof(MstSkillUnit), typeof(MstSkillUnitLevel), typeof(MstSponsor),
			typeof(MstStage), typeof(MstUserLevel),
		};

		public void Initialize()
		{
			var mdm = MasterDataManager.GetInstance(true);
			foreach (var type in Tables) mdm.EntryAccessObjectWithType(type);
		}

		/// <summary>Reads every table from its cache file, then calls cb.</summary>
		public void Load(Func<object> cb)
		{
			StartCoroutine(run(type => MasterDataManager.GetInstance(true).LoadMasterDataWithType(type, null, null), cb));
		}

		/// <summary>Requests every table from the server, then calls cb.</summary>
		public void Request(Func<object> cb)
		{
			StartCoroutine(run(type => MasterDataManager.GetInstance(true).GetMasterDataWithType(type, new GetMasterDataRequest("Get" + type.Name, null, null, null, this), null, null), cb));
		}

		/// <summary>"same_version" (the cached table is current) is no error; others go to the default handler.</summary>
		public EnhancedEnumerator ResponseNotifyHandler(string apiName, APIContext context)
		{
			return "same_version" == context.Response.result_info ? EnhancedEnumerator.NOP() : null;
		}

		IEnumerator run(Func<Type, EnhancedEnumerator> step, Func<object> cb)
		{
			foreach (var type in Tables)
			{
				var co = step(type);
				while (co.MoveNext()) yield return null;
			}
			if (null != cb) cb();
		}
	}
}

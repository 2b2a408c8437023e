/*
 * Caches user profiles by user ID for one minute and fetches missing or expired ones from the
 * server. GetDataFromServer first asks GetData, which treats entries older than TimeOut as absent;
 * otherwise it runs API_GetUserProfile. The success callback stores the result through AddData,
 * which stamps the time, and the coroutine then rereads the cache to produce its result. Expired
 * entries stay in the dictionary until they are overwritten or removed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenlavan;
using Zenlavan.WebAPI;

namespace App
{
	public class UserProfileManager : SingletonGO<UserProfileManager>
	{
		/// <summary>
		/// The arguments are 0 hours, 1 minute and 0 seconds.
		/// </summary>
		private static readonly System.TimeSpan TimeOut = new System.TimeSpan(0, 1, 0);

		private Dictionary<string, UserProfileData> m_ProfileData = new Dictionary<string, UserProfileData>();

		public void ClearAll()
		{
			m_ProfileData.Clear();
		}

		public void Remove(string name)
		{
			m_ProfileData.Remove(name);
		}

		public bool Contain(string name)
		{
			if (!m_ProfileData.ContainsKey(name))
			{
				return false;
			}

			// 有効期限切れチェック
			UserProfileData data = m_ProfileData[name];

			System.TimeSpan diff = DateTimePHP.AdjustUtcNow - data.m_UpdateTime;

			// Compare >= 0 means an entry is already expired at exactly 60 seconds: stored at time
			// t, Contain returns false from t+60s.
			if (System.TimeSpan.Compare(diff, TimeOut) >= 0)
			{
				return false;
			}

			return true;
		}

		public UserProfileData GetData(string name)
		{
			if (!Contain(name))
			{
				return null;
			}

			// Contain has just confirmed the key, so this indexer cannot miss.
			return m_ProfileData[name];
		}

		/// <summary>
		/// Overwrites any entry for name and restarts its one-minute life. A null or empty name, or
		/// null data, is ignored.
		/// </summary>
		public void AddData(string name, UserProfileData newData)
		{
			if (string.IsNullOrEmpty(name))
			{
				return;
			}

			if (null == newData)
			{
				return;
			}

			newData.m_UpdateTime = DateTimePHP.AdjustUtcNow;

			m_ProfileData[name] = newData;
		}

		// プロフィール取得
		public EnhancedEnumerator GetDataFromServer(string userId, bool forceUpdate = false)
		{
			return _GetDataFromServer(userId, forceUpdate).AsEnhanced();
		}

		private IEnumerator _GetDataFromServer(string userId, bool forceUpdate)
		{
			if (string.IsNullOrEmpty(userId))
			{
				yield return new EndEnumerator(null);
				yield break;
			}
			
			UserProfileData profile = GetData(userId);
			// A cached profile that is still valid ends the coroutine at once unless forceUpdate
			// is set.
			if (null != profile && !forceUpdate)
			{
				yield return new EndEnumerator(profile);
				yield break;
			}

			App.WebAPI.API_GetUserProfile api = new App.WebAPI.API_GetUserProfile(userId, ApiUserProfileCBComplete, ApiUserProfileCBError);

			EnhancedEnumerator coroutine = api.CallCoroutine(false);
			while(coroutine.MoveNext())
			{
				yield return coroutine.Current;
			}

			// The result is read back from the cache, so it is null when the call stored nothing,
			// or when the callback stored the profile under a gameuserId that differs from userId.
			profile = GetData(userId);
			
			yield return new EndEnumerator(profile);
		}

		private void ApiUserProfileCBComplete(string result_info, int result_code, UserProfileData result)
		{
			// The profile is stored under its own gameuserId, not under the userId that was
			// requested.
			AddData(result.gameuserId, result);
		}
		
		private EnhancedEnumerator ApiUserProfileCBError(string result_info, int result_code)
		{
			// 指定のIDが見つからない
			var ret_code = (WebAPI.RESULT_CODE)result_code;
			// ERR_USER_NOT_FOUND yields a no-op enumerator; every other code returns null.
			switch (ret_code) {
				case WebAPI.RESULT_CODE.ERR_USER_NOT_FOUND:
					return EnhancedEnumerator.NOP();
			}

			return null;
		}
	}
}

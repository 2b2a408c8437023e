/*
 * Keeps the appearance data returned by API_GetAppearance when it is called with the argument 1,
 * and hands it out through GetAppearance. AccessSerializer queues three steps on the serializer in
 * order: add one to the loading progress total, run the request coroutine, then end that progress
 * step. On success the result is stored and the FLG_APPEARANCE flag is passed to ClrNeedUpdateF.
 * On error the stored result is set to null and the callback returns null.
 */
using Zenlavan;
using App.WebAPI;

using CoroutineManager = Zenlavan.CoroutineManager;
using App.Scene;

namespace App
{
	public class UDAppearance : IUserDataBase
	{
		API_GetAppearance.ResultList m_Appearance = null;



		public UDAppearance()
		{
		}



		//! データのクリア
		public void Clear()
		{
			m_Appearance = null;
		}



		/// <summary>
		/// 非同期処理
		/// </summary>
		/// <param name="serializer"></param>
		public void AccessSerializer(CoroutineManager.Serializer serializer)
		{
			var apiAppearance	= new API_GetAppearance(
				1,
				ApiAppearanceCBComplete,
				ApiAppearanceCBError);

			serializer.Add(NowLoading.AddProgressTotal(1));
			serializer.Add(CoroutineManager.Coroutine(() => apiAppearance.CallCoroutine(false)));
			serializer.Add(NowLoading.EndProgressDelay(1));
		}



		private void ApiAppearanceCBComplete(
			string					result_info,
			int						result_code,
			API_GetAppearance.ResultList	result)
		{
			m_Appearance	= result;

			// This call happens only on success, not in the error callback, so after a failed
			// request this flag is not cleared here.
			SingletonGO<UserDataManager>.Instance.ClrNeedUpdateF((uint)E_UD_UPDATE.FLG_APPEARANCE);
		}



		private EnhancedEnumerator ApiAppearanceCBError(
			string	result_info,
			int		result_code)
		{
			m_Appearance	= null;

			return null;
		}




		public API_GetAppearance.ResultList GetAppearance()
		{
			return m_Appearance;
		}



	}	// public class UDAppearance
}	// namespace App

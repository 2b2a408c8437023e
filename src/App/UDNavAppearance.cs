/*
 * Keeps the appearance data returned by API_GetAppearance when it is called with the argument 2,
 * and hands it out through GetNavAppearance. AccessSerializer queues a progress total increase,
 * the request coroutine and the end of that progress step, in that order. Success stores the
 * result and passes the FLG_NAV_APPEARANCE flag to ClrNeedUpdateF, while an error sets the stored
 * value to null. It follows the same pattern as UDAppearance but uses a different argument and
 * flag.
 */
using Zenlavan;
using App.WebAPI;
using AppDebug;

using CoroutineManager = Zenlavan.CoroutineManager;
using App.Scene;

namespace App
{
	public class UDNavAppearance : IUserDataBase
	{

		API_GetAppearance.ResultList m_NavAppearance = null;


		public UDNavAppearance()
		{
		}



		//! データのクリア
		public void Clear()
		{
			m_NavAppearance = null;
		}



		/// <summary>
		/// 非同期処理
		/// </summary>
		/// <param name="serializer"></param>
		public void AccessSerializer(CoroutineManager.Serializer serializer)
		{
			var apiNavAppearance	= new API_GetAppearance(
				2,
				ApiNavAppearanceCBComplete,
				ApiNavAppearanceCBError);

			serializer.Add(NowLoading.AddProgressTotal(1));
			serializer.Add(CoroutineManager.Coroutine(() => apiNavAppearance.CallCoroutine(false)));
			serializer.Add(NowLoading.EndProgressDelay(1));
		}



		private void ApiNavAppearanceCBComplete(
			string					result_info,
			int						result_code,
			API_GetAppearance.ResultList	result)
		{
			m_NavAppearance	= result;

			// Reached only on success; the error path does not pass this flag to ClrNeedUpdateF.
			SingletonGO<UserDataManager>.Instance.ClrNeedUpdateF((uint)E_UD_UPDATE.FLG_NAV_APPEARANCE);
		}



		private EnhancedEnumerator ApiNavAppearanceCBError(
			string	result_info,
			int		result_code)
		{
			m_NavAppearance = null;

			return null;
		}




		public API_GetAppearance.ResultList GetNavAppearance()
		{
			return m_NavAppearance;
		}



	}	// public class UDNavAppearance
}	// namespace App

using Zenlavan.WebAPI;
using System;
#if !BATTLE_SERVER
#endif
using UnityEngine;

namespace App.WebAPI
{
	public class API_ChangeNickName : API_Base<API_ChangeNickName.ResultList>
	{
		private string m_NewNickName;
		
		public override string APIName { get { return "ChangeNickName"; } }

		public API_ChangeNickName():base(){}

		public API_ChangeNickName(string newNickName,
			Action<string, int, ResultList> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError
		) : this() {
			m_NewNickName = newNickName;
			OnComplete = cbComplete;								//ニックネーム変更完了時
			OnError = cbError;					//ニックネーム変更失敗時
		}

		protected override void setRequestParam(APIRequest request)
		{
			base.setRequestParam(request);
			request.SetParam("nickname",m_NewNickName,false);
		}

		//=================================================================================================//
		//Response受け取り用定義
		[System.Serializable]
		public class ResultList
		{
			public string nickname;
		}

		public struct ERR {
			public const int _ERR00 = 120000;	//DB更新に失敗しました。
			public const int _ERR01 = 121000;	//ニックネームに指定された値が不正です。
			public const int _ERR02 = 121001;	//ニックネームの最大文字数制限を越えています。
			public const int _ERR03 = 121002;	//ニックネームを変更しようとしましたが、パラメータエラーです。
			public const int _ERR04 = 121003;	//ニックネームの最小文字数制限を越えています。
			public const int _ERR05 = 121004;	//使用できない文字が含まれています。
			public const int _ERR06 = 121005;	//該当のユーザーが存在しません。
			public const int _ERR07 = 121006;	//対象UIDと保存されているUIDが異なります。
		}
	}
}

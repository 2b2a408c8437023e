/*
 * Requests another user's profile with the API name "GetUserDataDetail", adding the target id to
 * the base parameters, and is typed so its callback receives a UserProfileData.
 */
using System;
using Zenlavan.WebAPI;

namespace App.WebAPI
{
	/// <summary>
	///  ユーザープロフィールAPI
	/// </summary>
	public class API_GetUserProfile : API_Base<UserProfileData>
	{
		private string       m_UserId;

		/// <summary>
		/// Leaves m_UserId null, so user_id is sent without a value unless the field is set some
		/// other way.
		/// </summary>
		public API_GetUserProfile() {}
		public API_GetUserProfile( string userId, Action<string, int, UserProfileData> cbComplete, Func<string, int, Zenlavan.EnhancedEnumerator> cbError )
		{
			m_UserId = userId;
			this.OnComplete = cbComplete;
			this.OnError = cbError;
		}

		/// <summary>
		/// API名
		/// </summary>
		public override string APIName { get { return "GetUserDataDetail"; } }

		protected override void setRequestParam( APIRequest request )
		{
			base.setRequestParam( request );

			request.SetParam( "user_id", m_UserId );	// プロフィールを見たいユーザーのgameuser_id
		}

		public struct ERR
		{
			public const int _ERR00 = 200013;
		}
		
	}
}

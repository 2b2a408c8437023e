using System;
using Zenlavan;
using Zenlavan.WebAPI;
using AppDebug;

namespace App
{

	/// <summary>
	/// Authマネージャー.
	/// </summary>
	public class AuthManager : SingletonGO<AuthManager>
	{
		// If you pass the elapsed time, please re set.
		private static readonly TimeSpan TimeOut = new TimeSpan( 23,0,0 );

		GarnorexAuthUtil.AuthResult m_AuthResult;

		/// <summary>
		/// Clears the all.
		/// </summary>
		public	void	ClearAll()
		{
			this.m_AuthResult = null;
		}

		/// <summary>
		/// Sets the auth result.
		/// </summary>
		public void SetAuthResult( GarnorexAuthUtil.AuthResult result )
		{
			this.m_AuthResult = result;
		}

		/// <summary>
		/// Gets the token.
		/// </summary>
		public	string GetToken()
		{
			if( null == this.m_AuthResult )
			{
				Debug.LogWarning( "AuthResult Not Found" );
				return string.Empty;
			}
			return this.m_AuthResult.m_GarnorexToken;
		}

		/// <summary>
		/// Determines whether this instance is token time over.
		/// </summary>
		public	bool IsTokenTimeOver()
		{
			if( null == this.m_AuthResult )
			{
				return true;
			}
			// Compares against adjusted UTC, so both the current time and the stored update time
			// must be in UTC.
			TimeSpan elapsedTime = DateTimePHP.AdjustUtcNow - this.m_AuthResult.m_LasUpdateTime;
			// Expires at exactly 23 hours as well as after, and with no result at all the token
			// also counts as expired.
			if( 0 <= TimeSpan.Compare( elapsedTime, TimeOut ) )
			{
				return true;
			}
			return false;
		}
	}
}

// Stand-in for the Garnorex sign-in SDK (auth result type): nobody is signed in here, so no result is ever made.
using System;

public static class GarnorexAuthUtil
{
	/// <summary>What a sign-in would hand back: the token and when it was issued (UTC).</summary>
	public class AuthResult
	{
		public string m_GarnorexToken;
		public DateTime m_LasUpdateTime;
	}
}

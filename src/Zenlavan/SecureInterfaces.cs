namespace Zenlavan
{
	/// <summary>
	/// A value that SecurityManager re-checks; UpdateSecurity returns false once tampering is found.
	/// </summary>
	public interface ISecureBase
	{
		bool UpdateSecurity();
	}

	/// <summary>
	/// A value that gives its own fingerprint bytes to SecureValue instead of the default ones.
	/// </summary>
	public interface ISecureHash
	{
		byte[] GetSecurityHash();
	}
}

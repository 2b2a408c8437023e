namespace Zenlavan
{
	/// <summary>
	/// Called with an exception that a coroutine, scene, dialog or UI callback let escape.
	/// </summary>
	public delegate void ExceptionDelegateType(System.Exception exception);
}

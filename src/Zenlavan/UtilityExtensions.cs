namespace Zenlavan
{
	/// <summary>
	/// Extension forms of CommonUtility helpers and of EnhancedEnumerator chaining.
	/// </summary>
	public static class UtilityExtensions
	{
		public static int BytesCompare(this byte[] x, byte[] y)
		{
			return CommonUtility.BytesCompare(x, y);
		}

		public static bool IsNullObject(this object target)
		{
			return CommonUtility.IsNullObject(target);
		}

		/// <summary>
		/// Runs the coroutine, then the callback with its result; the callback's return value (a
		/// DelayResult is waited on) becomes the result, so a Break stops an enclosing Serializer.
		/// </summary>
		public static EnhancedEnumerator Add(this EnhancedEnumerator coroutine, System.Func<object, object> completeCallback)
		{
			return CoroutineManager.Coroutine(() => coroutine, completeCallback);
		}
	}
}

namespace App
{
	/// <summary>
	/// A pooled component told when the pool hands it out and when it takes it back.
	/// </summary>
	public interface IPoolItem
	{
		void OnPoolInstantiate();
		void OnPoolDestroy();
	}
}

namespace Zenlavan
{
	/// <summary>
	/// Singleton&lt;T&gt; creates T and calls Awake once, on the first GetInstance that creates.
	/// </summary>
	public interface ISingleton
	{
		void Awake();
	}
}

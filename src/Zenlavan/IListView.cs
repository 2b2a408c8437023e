namespace Zenlavan
{
	/// <summary>
	/// Marks the uGUI list view (ListViewBase_uGUI) for its items.
	/// </summary>
	public interface IListView_uGUI
	{
	}

	/// <summary>
	/// Marks the NGUI list view (ListViewBase_NGUI).
	/// </summary>
	public interface IListView_NGUI
	{
	}
}

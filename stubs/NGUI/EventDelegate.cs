// Stand-in for NGUI (EventDelegate): a callback kept in lists such as UIButton.onClick and run by Execute.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public bool Execute()
	{
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj is Callback c) return mCallback == c;
		var d = obj as EventDelegate;
		return d != null && d.mCallback == mCallback;
	}

	public override int GetHashCode() { return mCallback != null ? mCallback.GetHashCode() : 0; }

	// Runs every delegate of the list in order (a copy, so callbacks may change the list).
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (var d in list.ToArray()) if (d != null) d.Execute();
	}

	// Adds the callback unless the list holds it already.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		var found = list.Find(d => d != null && d.Equals(callback));
		if (found != null) return found;
		found = new EventDelegate(callback);
		list.Add(found);
		return found;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list != null && ev != null && !list.Exists(d => d != null && d.Equals(ev))) list.Add(ev);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		return list != null && list.RemoveAll(d => d != null && d.Equals(callback)) > 0;
	}
}

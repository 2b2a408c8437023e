using System;

namespace Zenlavan
{
	/// <summary>
	/// The root scene that SceneManager enters sub-scenes through.
	/// </summary>
	public interface IRootScene
	{
		T EntrySubScene<T>(object entryParam = null, object argument = null) where T : SceneBase;
		SceneBase EntrySubScene(Type type, object entryParam = null, object argument = null);
		void ExitScene();
	}
}

/*
 * Keeps one root scene component under a persistent "Scenes" GameObject and routes every sub-scene
 * entry through that root's IRootScene interface. Awake must run before EntryBootScene, because
 * the parent object is created there. Entering a boot scene first exits the current root, builds a
 * new root, and then enters the boot type as its first sub-scene.
 */
using Zenlavan;
using UnityEngine;
using UnityEngine.UI;

namespace Zenlavan
{
	public class SceneManager : Singleton<SceneManager>
	{
		GameObject _scenes;
		IRootScene _rootInterface = null;
		SceneBase _rootScene;
		public SceneBase RootScene { get { return _rootScene; } }

		public SceneManager()
		{
		}

		public override void Awake()
		{
			_scenes = new GameObject( "Scenes" );
			GameObject.DontDestroyOnLoad( _scenes );
		}

		public BOOT EntryBootScene<ROOT,BOOT>() where ROOT : SceneBase, IRootScene where BOOT : SceneBase
		{
			ExitRootScene();
			GameObject root = new GameObject( typeof(ROOT).Name );
			// The root object is parented under _scenes, so it survives scene loads together with
			// it.
			ROOT component = root.AddComponent<ROOT>();
			_rootInterface = component;
			_rootScene = component;
			root.transform.SetParent( _scenes.transform );
			return EntrySubScene<BOOT>();
		}
		public SceneBase EntryBootScene( System.Type rootType, System.Type bootType )
		{
			ExitRootScene();
			GameObject root = new GameObject( rootType.Name );
			Component component = root.AddComponent( rootType );
			// If rootType does not implement IRootScene, _rootInterface is null and the
			// EntrySubScene call below returns null.
			_rootInterface = component as IRootScene;
			_rootScene = component as SceneBase;
			root.transform.SetParent( _scenes.transform );
			return EntrySubScene( bootType );
		}

		public T EntrySubScene<T>( object entryParam = null, object argument = null ) where T : SceneBase
		{
			if ( _rootInterface == null ) { return null; }
			return _rootInterface.EntrySubScene<T>( entryParam, argument );
		}
		public SceneBase EntrySubScene( System.Type type, object entryParam = null, object argument = null )
		{
			if ( _rootInterface == null ) { return null; }
			return _rootInterface.EntrySubScene( type, entryParam, argument );
		}

		/// <summary>
		/// Once the references are cleared, both EntrySubScene overloads return null until another
		/// boot scene is entered.
		/// </summary>
		public void ExitRootScene()
		{
			if ( _rootInterface == null ) { return; }
			_rootInterface.ExitScene();
			_rootInterface = null;
			_rootScene = null;
		}

	}
}

/*
 * Provides one component of type T per closed type, on a GameObject under a persistent top-level
 * "Singleton" object. SingletonRoot finds or creates that root once, marks a newly created one
 * DontDestroyOnLoad, and sets a flag. GetInstance then builds a child path from the type's full
 * name and adds T to it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Zenlavan
{

internal class SingletonRoot {
	private static bool _isRootCreated	= false;

	/// <summary>
	/// シングルトン作成用ルートゲームオブジェクトを作成する
	/// </summary>
	public static void CheckCreateRoot() {
		lock(typeof(SingletonRoot)) {
			// After the first call, the flag skips the scene search entirely.
			if(_isRootCreated) return;	// 作成済み

			// シングルトン="/Singleton"検索
			GameObject	goRoot	= GameObject.Find("/Singleton");
			if(null==goRoot) {	// 作成
				goRoot	= new GameObject("Singleton");
				UnityEngine.Object.DontDestroyOnLoad(goRoot);
			}

			// 終了フラグON
			_isRootCreated	= true;
		}
	}
}

/// <summary>
/// シングルトンクラス
/// </summary>
public class SingletonGO<T> : MonoBehaviour where T : Component {
	/// <summary>
	/// インスタンス
	/// </summary>
	private static T _instance;

	/// <summary>
	/// アプリケーションの終了をマークする
	/// </summary>
	static public void SetApplicationQuit() {
	}

	/// <summary>
	/// インスタンスが存在しているか
	/// </summary>
	public static bool IsInstance {
		get {
			lock(typeof(T)) {
				// Casting to UnityEngine.Object uses Unity's overloaded null check, so a destroyed
				// component counts as missing.
				return null!=(UnityEngine.Object)_instance;
			}
		}
	}

	/// <summary>
	/// インスタンスプロパティ
	/// </summary>
	public static T Instance{
		get {
			return GetInstance(false);
		}
	}

	/// <summary>
	/// シングルトンのGameObject名
	/// </summary>	
	public static string Name{
		get {
			return typeof(T).FullName;
		}
	}

	/// <summary>
	/// インスタンスを取得
	/// </summary>
	public static T GetInstance(bool forceCreate=true) {
		lock(typeof(T)) {
			if(!forceCreate) {
				return _instance;
			}
			// Through the same Unity null check, a destroyed instance is replaced by a new one on
			// the next forced call.
			if(null == (UnityEngine.Object)_instance) {
				SingletonRoot.CheckCreateRoot();
				// インスタンスで使用しているGameObjectを作成
				LinkedList<UnityEngine.GameObject>	outList;
				// The path is "Singleton." plus the type's full name, with '.' as separator; if no
				// object comes back, null is returned and nothing is stored.
				GameObject	go	= CommonUtility.GetCreateGameObjectPath("Singleton." + Name,".",out outList);
				if(null==go) {
					return null;
				}
				// コンポーネント作成
				_instance	= go.AddComponent<T>();
			}
			return _instance;
		}
	}
}

}

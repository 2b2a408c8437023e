/*
 * Lazily creates one instance of T per closed type, guarded by a Monitor lock on typeof(T), and
 * calls its Awake right after construction. Instance and IsInstance never create anything; only
 * GetInstance with forceCreate true does.
 */
using UnityEngine;
using System;
using System.Threading;

namespace Zenlavan
{

	/// <summary>
	/// シングルトンクラス
	/// </summary>
	public abstract class Singleton<T> : ISingleton where T : ISingleton, new() {
		protected Singleton() {
		}

		/// <summary>
		/// インスタンスが存在しているか
		/// </summary>
		public static bool IsInstance {
			get {
				lock(typeof(T)) {
					return null!=_instance;
				}
			}
		}

		/// <summary>
		/// インスタンスプロパティ
		/// </summary>
		public static T Instance {
			get {
				return GetInstance(false);
			}
		}

		/// <summary>
		/// インスタンスを取得
		/// </summary>
		public static T GetInstance(bool forceCreate=true) {
			Type type = typeof(T);
			// リエントラントを許してみる
			System.Threading.Monitor.Enter(type);
			T ret;
			try {
				// クリエートしない場合はもしかしたら初期化されていかもしれない
				if(!forceCreate) {
					// Without forceCreate this returns whatever is stored, which is default(T)
					// until a forced call has run.
					ret = _instance;
				}
				else {
					if (null == _instance) {
						// クラスを生成
						_instance = new T();
						AppDebug.DebugLog.PrintZenlavan( _instance.GetType().FullName + " create.");
						_instance.Awake();
					}
					ret = _instance;
				}
			}
			finally {
				System.Threading.Monitor.Exit(type);
			}
			return ret;
		}

		/// <summary>
		/// インスタンス
		/// </summary>
		private static T _instance;

		public virtual void Awake()
		{
		}
		public virtual void Update()
		{
		}
		public virtual void FixedUpdate()
		{
		}
		public virtual void Destruct()
		{
		}
	}

}

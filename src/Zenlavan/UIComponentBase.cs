using UnityEngine;
using System;

namespace Zenlavan
{
	//-----------------------------------------------------------------------
	/// <summary>
	///		UI コンポーネントのベースクラス.
	/// </summary>
	public abstract class UIComponentBase : InitializedObjectBase
	{
		//-----------------------------------------------------------------------
		/// <summary>
		///		初期化処理.
		/// </summary>
		protected override void initializeObject()
		{
			base.initializeObject();
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		状態更新.
		/// </summary>
		/// <param name="deltaTime"> 前回からの差分時間. </param>
        protected virtual void updateComponent(float deltaTime)
		{
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		状態更新 Call 処理.
		/// </summary>
		/// <param name="deltaTime"> 前回からの差分時間. </param>
		public void CallUpdate(float deltaTime)
		{
			this.updateComponent(deltaTime);
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		Event 通知処理追加. 指定パスで見つからなかったら何もしない.
		/// </summary>
		/// <typeparam name="TNotifier"> 追加する Notifier の型. </typeparam>
		/// <param name="targetPath"> 処理対象のパス. </param>
		/// <param name="observer"> Event を受け取る監者. </param>
		[SLua.DoNotToLua]
		public void AddEventNotifier<TNotifier>(string targetPath, MonoBehaviour observer) where TNotifier : UIEventNotifier
		{
			this.AddEventNotifier(targetPath, typeof(TNotifier), observer);
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		Event 通知処理追加. 指定パスで見つからなかったら何もしない.
		/// </summary>
		/// <param name="targetPath"> 処理対象のパス. </param>
		/// <param name="type"> 追加する Notifier の型. </param>
		/// <param name="observer"> Event を受け取る監者. </param>
		public void AddEventNotifier(string targetPath, Type type, MonoBehaviour observer)
		{
			// An empty or null path yields no target, so the notifier is never attached to this
			// object itself; a path that does not resolve under this transform is silently
			// ignored.
			var target = string.IsNullOrEmpty(targetPath) == true ? null : this.cachedTransform.Find(targetPath);
			if( null == target)
            {
				return;
			}
			this.AddEventNotifier(target.gameObject, type, observer);
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		Event 通知処理追加.
		/// </summary>
		/// <typeparam name="TNotifier"> 追加する Notifier の型. </typeparam>
		/// <param name="target"> 処理対象. </param>
		/// <param name="observer"> Event を受け取る監者. </param>
		[SLua.DoNotToLua]
		public void AddEventNotifier<TNotifier>(GameObject target, MonoBehaviour observer) where TNotifier : UIEventNotifier
		{
			this.AddEventNotifier(target, typeof(TNotifier), observer);
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		Event 通知処理追加.
		/// </summary>
		/// <param name="target"> 処理対象. </param>
		/// <param name="type"> 追加する Notifier の型. </param>
		/// <param name="observer"> Event を受け取る監者. </param>
		public void AddEventNotifier(GameObject target, Type type, MonoBehaviour observer)
		{
			if (null == type || null == target)
			{
				return;
			}
			// Only types deriving from UIEventNotifier are accepted, because the added component
			// is cast to that type and then initialized.
			if( !typeof(UIEventNotifier).IsAssignableFrom(type))
            {
				AppDebug.DebugLog.PrintErrorZenlavan("`{0}` is not assignable from `UIEventNotifier`", type != null ? type.FullName : "(null)");
				return;
			}
			// Component の追加.
			var notifier = target.GetComponent(type) as UIEventNotifier;
			// An existing notifier of the same type is reused rather than duplicated, so calling
			// this twice on one object re-initializes a single component.
			if( null == notifier)
            {
				notifier = target.AddComponent(type) as UIEventNotifier;
			}
			if(null != notifier)
            {
				// With no observer given, this component itself receives the events.
				notifier.CallInitialize(observer ?? this);
			}
		}
		//--------------------------------------------------
		// Transform 関連.
		//--------------------------------------------------
		/// <summary>
		///		自身の親オブジェクトを引数指定のオブジェクトに変更する.
		/// </summary>
		/// <param name="target"> 変更対象オブジェクト. </param>
		/// <param name="parent"> 親にするオブジェクト. </param>
		public void SetParent(Transform target, Transform parent)
		{
			if( null == target)
            {
				return;
            }
            // Passing false keeps the local position, rotation and scale, so the child takes its
            // placement relative to the new parent.
            target.SetParent(parent, false);
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		自身の親オブジェクトを引数指定のオブジェクトに変更する.
		/// </summary>
		/// <param name="parent"> 親にするオブジェクト. </param>
		public void SetParent(Transform parent)
		{
            this.cachedTransform.SetParent(parent, false);
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		コンポーネントの取得処理.
		///		引数指定のオブジェクトに対象のコンポーネントがない場合、自身のオブジェクトから取得する.
		/// </summary>
		/// <typeparam name="T"> コンポーネントの型. </typeparam>
		/// <param name="isAdd"> 検索した結果見つからなかった場合、コンポーネントを追加するか. </param>
		/// <param name="findRoot"> 取得処理時処理の基準とするオブジェクト. </param>
		/// <returns> 取得したコンポーネント. </returns>
		protected T checkComponent<T>(bool isAdd, Transform findRoot = null) where T : MonoBehaviour
		{
			// With no findRoot the search runs on this object; a component is added only when
			// isAdd is true, otherwise null can be returned.
			var go = null != findRoot ? findRoot.gameObject : this.gameObject;
			T t = go.GetComponent < T>();
			if ( null == t && isAdd)
			{
				t = go.AddComponent<T>();
			}
			return t;
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		対象のコンポーネント取得.
		/// </summary>
		/// <typeparam name="T"> コンポーネントの型. </typeparam>
		/// <param name="path"> 指定の path. </param>
		/// <returns> 取得したコンポーネント. </returns>
		protected T findComponent<T>(string path) where T : Behaviour
		{
			// An empty path means this object itself rather than a child, unlike AddEventNotifier
			// and FindChild, which treat an empty path as not found.
			var t = string.IsNullOrEmpty(path) == true ? this.cachedTransform : this.cachedTransform.Find(path);
			return (null != t) ? t.GetComponent<T>() : null;
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		行列情報.
		/// </summary>
		protected Transform _cachedTransform = null;
		/// <summary>
		///		行列情報.
		/// </summary>
		public Transform cachedTransform
        {
            get
            {
				// The Transform is looked up once and kept for later calls.
				if( null == this._cachedTransform)
                {
					this._cachedTransform = this.GetComponent<Transform>();
				}
				return this._cachedTransform;
			}
        }
		public Vector3 localPosition
        {
            get { return this.cachedTransform.localPosition; }
            set { this.cachedTransform.localPosition = value; }
        }
		public Quaternion localRotation
		{
            get { return this.cachedTransform.localRotation; }
            set { this.cachedTransform.localRotation = value; }
        }
		public Vector3 localScale
		{
            get { return this.cachedTransform.localScale; }
            set { this.cachedTransform.localScale = value; }
        }
		protected virtual void OnDestroy()
        {

        }
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenlavan
{
	//-----------------------------------------------------------------------
	/// <summary>
	///		Parts 用のルートコンポーネント.
	/// </summary>
	public class UIPartsRoot : UIComponentBase
    {
		//-----------------------------------------------------------------------
		/// <summary>
		///		path から GameObject を検索する.
		/// </summary>
		/// <param name="path"> GameObject の path. </param>
		/// <returns> path から検索した GameObject. </returns>
		public GameObject FindChildGameObject(string path)
        {
			var t = this.FindChild(path);
			return (null != t) ? t.gameObject : null;
        }
		//-----------------------------------------------------------------------
		/// <summary>
		///		path から Transform を検索する.
		/// </summary>
		/// <param name="path"> Transform の path. </param>
		/// <returns> path から検索した GameObject. </returns>
		public Transform FindChild(string path)
        {
            // Empty or null paths return null instead of this transform.
            return string.IsNullOrEmpty(path) == true ? null : this.cachedTransform.Find(path);
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		対象のコンポーネント取得.
		/// </summary>
		/// <typeparam name="TComp"> コンポーネントの型. </typeparam>
		/// <param name="path"> 指定の path. </param>
		/// <returns> 取得したコンポーネント. </returns>
		[SLua.DoNotToLua]
		public TComp FindComponent<TComp>(string path) where TComp : Behaviour
		{
			return this.findComponent<TComp>(path);
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		子階層から対象のコンポーネントを収集する.
		/// </summary>
		/// <param name="includeInactive"> Inactive 状態のオブジェクトも含めるか. </param>
		/// <typeparam name="TComp"> コンポーネントの型. </typeparam>
		/// <returns> 検索した結果。対象のコンポーネントがない場合は空の List を返却する. </returns>
		[SLua.DoNotToLua]
		public List<Behaviour> CollectChildComponent<TComp>(bool includeInactive = true) where TComp : Behaviour
		{
			return this.CollectChildComponent(typeof(TComp), includeInactive);
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		子階層から対象のコンポーネントを収集する.
		/// </summary>
		/// <param name="compType"> コンポーネントのタイプ. </param>
		/// <param name="includeInactive"> Inactive 状態のオブジェクトも含めるか. </param>
		/// <returns> 検索した結果。対象のコンポーネントがない場合は空の List を返却する. </returns>
		public List<Behaviour> CollectChildComponent(Type compType, bool includeInactive = true)
        {
			// A type that is not a Behaviour yields null rather than an empty list, and nothing is
			// cached.
			if( !this.checkComponentType<Behaviour>( compType))
            {
				return null;
            }
			var lists = this.createComponentList(compType, includeInactive);
			if( null != lists)
            {
				// Each call searches again and replaces any earlier cached list for this type.
				this.setComponentList(compType, lists);
			}
			return lists;
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		前回取得したコンポーネント情報の取得処理.
		/// </summary>
		/// <typeparam name="TComp"> コンポーネントの型. </typeparam>
		/// <returns> 前回取得した List 情報. 取得出来ていない場合は null を返却する. </returns>
		[SLua.DoNotToLua]
		public List<Behaviour> GetComponentList<TComp>() where TComp : Behaviour
		{
			return this.getComponentList(typeof(TComp));
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		前回取得したコンポーネント情報の取得処理.
		/// </summary>
		/// <param name="compType"> コンポーネントの型. </param>
		/// <returns> 前回取得した List 情報. 取得出来ていない場合は null を返却する. </returns>
		public List<Behaviour> GetComponentList(Type compType)
		{
			return this.getComponentList(compType);
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		対象のコンポーネントに対して行うアクション登録処理.
		/// </summary>
		/// <typeparam name="TComp"> コンポーネントの型. </typeparam>
		/// <param name="action"> コンポーネントに対して処理を行うアクション. </param>
		/// <param name="withCache"> 
		///		検索したコンポーネントを Cache するか.
		///		<see cref="CollectChildComponent{TComp}(bool)"/>を呼び出せるように true なら Cache する. 
		/// </param>
		/// <param name="includeInactive"> Inactive 状態のオブジェクトも含めるか. </param>
		[SLua.DoNotToLua]
		public void ApplyComponentAction<TComp>(Action<Behaviour> action, bool withCache = false, bool includeInactive = true) where TComp : Behaviour
		{
			this.ApplyComponentAction(typeof(TComp), action, withCache, includeInactive);
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		対象のコンポーネントに対して行うアクション登録処理.
		/// </summary>
		/// <param name="compType"> コンポーネントのタイプ. </param>
		/// <param name="action"> コンポーネントに対して処理を行うアクション. </param>
		/// <param name="withCache"> 
		///		検索したコンポーネントを Cache するか.
		///		<see cref="CollectChildComponent(Type, bool)"/>を呼び出せるように true なら Cache する. 
		/// </param>
		/// <param name="includeInactive"> Inactive 状態のオブジェクトも含めるか. </param>
		public void ApplyComponentAction(Type compType, Action<Behaviour> action, bool withCache, bool includeInactive = true)
        {
			if( null == action)
            {
				AppDebug.DebugLog.PrintErrorZenlavan("Action is null");
				return;
			}
			// A cached list is used as it stands, so children added or removed after caching are
			// not seen and includeInactive is ignored.
			var list = this.getComponentList(compType);
			if( null == list)
            {
				list = this.createComponentList(compType, includeInactive);
				// Without withCache the fresh search is used once and then discarded.
				if(withCache)
                {
					this.setComponentList(compType, list);
                }
            }
			if(null == list)
            {
				return;
            }
			foreach (var comp in list)
            {
				// Cached entries can belong to components destroyed since caching; Unity's null
				// check skips them.
				if( null != comp)
                {
					action(comp);
                }
            }
		}
		//--------------------------------------------------
		// GetChildComponent を使用しての取得処理.
		// 基本的にこちらを使用すること.
		//--------------------------------------------------
		//-----------------------------------------------------------------------
		/// <summary>
		///		子階層のコンポーネント情報取得用処理.
		///		基本的に<see cref="GetChildComponent(Type, string, bool)"/>を使用する.
		/// </summary>
		/// <typeparam name="TComp"> コンポーネントの型. </typeparam>
		/// <param name="objName"> 取得対象のオブジェクト名. </param>
		/// <param name="includeInactive"> Inactive 状態のオブジェクトも含めるか. </param>
		/// <returns> 取得対象のコンポーネント. 存在しない場合は null. </returns>
		[SLua.DoNotToLua]
		public TComp GetChildComponent<TComp>(string objName, bool includeInactive = true) where TComp : Behaviour
		{
			return this.GetChildComponent(typeof(TComp), objName, includeInactive) as TComp;
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		子階層のコンポーネント情報取得処理.
		///		対象のオブジェクトはこちらを経路にして検索する.
		///		1. Cache された検索済みのキャッシュを検索.
		///		2. Cache された情報になかったため、検索を行う.
		/// </summary>
		/// <param name="compType"> コンポーネントの型. </param>
		/// <param name="objName"> 取得対象のオブジェクト名. </param>
		/// <param name="includeInactive"> Inactive 状態のオブジェクトも含めるか. </param>
		/// <returns> 取得対象のコンポーネント. 存在しない場合は null. </returns>
		public Component GetChildComponent(Type compType, string objName, bool includeInactive = true)
        {
			//--------------------------------------------------
			// 1. Cache 情報から検索.
			//--------------------------------------------------
			var list = this.getComponentList(compType);
			Component findComp = null;
			if(null != list)
            {
				// The cache is matched by object name, so the first of several children sharing a
				// name wins.
				findComp = list.Find((comp) => 
				{
					return null != comp && objName == comp.name;
				});
			}
			//--------------------------------------------------
			// 2. Cache を使用せずの検索. 
			//--------------------------------------------------
			if( null == findComp)
            {
				// On a cache miss the hierarchy is searched directly, and the result is not added
				// to the cache.
				var comps = this.GetComponentsInChildren(compType, includeInactive);
				if( null != comps && 0 < comps.Length)
                {
					findComp = Array.Find(comps, (comp) =>
					{
						return objName == comp.name;
					});
				}
			}
			return findComp;
		}
        //--------------------------------------------------
        // 内部処理.
        //--------------------------------------------------
        //-----------------------------------------------------------------------
        /// <summary>
        ///		キャッシュ済みのコンポーネント情報取得処理.
        /// </summary>
        /// <param name="compType"> コンポーネントタイプ. </param>
        /// <returns> 取得した Cache 情報. </returns>
        private List<Behaviour> getComponentList(Type compType)
		{
			if( !this.checkComponentType<Behaviour>( compType))
            {
				return null;
            }
			if( null == this._componentInfo)
            {
				return null;
            }
			List<Behaviour> components;
			// The cache is keyed by the type's full name, so one cached list exists for each
			// component type.
			if( !this._componentInfo.TryGetValue(compType.FullName, out components))
            {
				return null;
            }
			return components;
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		引数指定のコンポーネント情報取得処理.
		/// </summary>
		/// <param name="compType"> コンポーネントタイプ. </param>
		/// <param name="includeInactive"> Inactive 状態のオブジェクトも含めるか. </param>
		/// <returns> 取得したコンポーネント情報. </returns>
        private List<Behaviour> createComponentList(Type compType, bool includeInactive)
        {
			if (!this.checkComponentType<Behaviour>(compType))
			{
				return null;
			}
			// 新たに検索を行う.
			var comps = this.GetComponentsInChildren(compType, includeInactive);
			// The list is sized to the number of found components to avoid growing while filling.
			var list = new List<Behaviour>(null != comps ? comps.Length : 0);
			if (null != comps)
            {
				foreach (Behaviour comp in comps)
				{
					list.Add(comp);
				}
			}
			return list;
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		コンポーネントタイプの有効性の確認処理.
		/// </summary>
		/// <typeparam name="TComp"> コンポーネントの型. </typeparam>
		/// <param name="compType"> コンポーネントタイプ. </param>
		/// <returns> 有効な場合は true. それ以外は false. </returns>
		private bool checkComponentType<TComp>(Type compType) where TComp : Behaviour
        {
			// A null type also fails here, since IsAssignableFrom returns false for null.
			if( !typeof(Behaviour).IsAssignableFrom(compType))
            {
				AppDebug.DebugLog.PrintErrorZenlavan("`{0}` is not assignable from `{1}`", compType != null ? compType.FullName : "null", typeof(TComp).FullName);
				return false;
			}
			return true;
        }
		//-----------------------------------------------------------------------
		/// <summary>
		///		コンポーネント情報取得処理.
		/// </summary>
		/// <param name="compType"> コンポーネントタイプ. </param>
		/// <param name="list"> 取得した情報をセットする List. </param>
		private void setComponentList(Type compType, List<Behaviour> list)
        {
			if( null == compType)
            {
				AppDebug.DebugLog.PrintErrorZenlavan("compType is null");
				return;
            }
			if( null == this._componentInfo)
            {
				this._componentInfo = new Dictionary<string, List<Behaviour>>();
            }
			// Storing replaces any earlier list for the same type.
			this._componentInfo[compType.FullName] = list;
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		キャッシュ済みのコンポーネント情報.
		/// </summary>
		protected Dictionary<string, List<Behaviour>> _componentInfo = null;
        protected override void OnDestroy()
        {
            // Nothing was ever cached, so there is nothing to release.
            if(null == this._componentInfo)
            {
                return;
            }
            foreach (var list in this._componentInfo.Values)
            {
                // Each list is cleared before the map so no destroyed component stays referenced
                // by a list still held elsewhere.
                list.Clear();
            }
			this._componentInfo.Clear();
        }
    }
}

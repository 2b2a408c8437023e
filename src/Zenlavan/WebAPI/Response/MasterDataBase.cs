/*
 * Defines the record base type and the response base type for master data tables, which decode
 * their encrypted payload into a typed object. _Decode builds the key from version and dataSize
 * and runs the inherited decode coroutine, forwarding each of its steps. It then hands the JSON to
 * a job-manager task that builds an object of the requested type. The new object gets this
 * instance's version. The static cryptVersion is shared by every master data decode.
 */
namespace Zenlavan.WebAPI.Response
{
	using System;
	using System.Collections;
	using System.Runtime.Serialization;
	using AppDebug;

	/// <summary>
	/// マスターデータのレコード用
	/// </summary>
	[Serializable]
	public abstract class MasterDataRecord : SerializationBase
	{
		[SLua.DoNotToLua]
		public MasterDataRecord()
		{
		}

		[SLua.DoNotToLua]
		public MasterDataRecord(SerializationInfo si, StreamingContext ctx)
			: base(si, ctx)
		{
		}

		/// <summary>
		/// 先頭から比較して、同じ値になる複数レコードの最後のレコードの
		/// 最も左のプロパティ(Primary Key)を返す
		/// </summary>
		public abstract object PrimaryKey
		{
			get;
		}
	}

	/// <summary>
	/// マスターデータ系レスポンスのベースクラス
	/// </summary>
	[Serializable]
	public class MasterDataBase : CryptBase
	{
		public string version;

		#region class static method

		/// <summary>
		/// 暗号化バージョン
		/// </summary>
		public static PackUtility.Version cryptVersion = default(PackUtility.Version);

		#endregion


		public MasterDataBase()
		{}

		[SLua.DoNotToLua]
		public MasterDataBase(SerializationInfo si, StreamingContext ctx)
			: base(si, ctx)
		{
		}


		/// <summary>
		/// リストクラスで管理する際のKey
		/// </summary>
		public virtual object ListKey
		{
			// The default key is the same value for every subclass that does not override it.
			get { return 1;  }
		}



		/// <summary>
		/// レスポンスデータのデコード処理
		/// </summary>
		public EnhancedEnumerator Decode<T>()
			where T : MasterDataBase
		{
			return this.Decode(typeof(T));
		}

		/// <summary>
		/// レスポンスデータのデコード処理
		/// </summary>
		public EnhancedEnumerator Decode(Type type)
		{
			return this._Decode(type).AsEnhanced();
		}

		/// <summary>
		/// レスポンスデータのデコード処理
		/// </summary>
		protected IEnumerator _Decode(Type type)
		{
			// IsSubclassOf is false for MasterDataBase itself, so only strict subclasses are
			// accepted.
			if((type == null)
				|| (type.IsSubclassOf(typeof(global::Zenlavan.WebAPI.Response.MasterDataBase)) == false)
				)
			{
				DebugLog.PrintErrorZenlavan("`{0}` is not inherit from `MasterDataBase` class", ((type != null) ? type.Name : "(null)"));
				yield break;
			}
			global::Zenlavan.WebAPI.Response.MasterDataBase obj = this;
			

			// When there is no payload, this instance is returned unchanged and its version is
			// kept.
			if(this.dataStream == null)
			{
				// 更新なし
				yield return new EndEnumerator(obj);
				yield break;
			}
			
			// For example, version "15" and dataSize 2048 give the key "15 2048".
			string key = string.Format("{0} {1}", this.version, this.dataSize);
			// cryptVersion is the static field, so changing it affects all later decodes.
			var coroutine = this.decode(key, cryptVersion);
			if(coroutine == null)
			{
				this.version = string.Empty;
				yield break;
			}

			while(coroutine.MoveNext())
			{
				yield return coroutine.Current;
			}
			// Once the forwarded steps end, the decoded text is read from Current. Anything that
			// is not a string becomes null and takes the failure branch.
			string json = coroutine.Current as string;
			
			if(string.IsNullOrEmpty(json) == false)
			{
				// If no task is created, obj stays as this instance.
				JobManager.TaskJsonToObject task = JobManager.GetInstance().AddCreateTaskJsonToObject(type, json);
				if(task != null)
				{
					while(task.IsCompleted == false)
					{
						yield return new CriticalEnumerator();
					}
					obj = task.Object as global::Zenlavan.WebAPI.Response.MasterDataBase;
					if(obj != null)
					{
						// The object built from JSON is a new instance, so the version is copied
						// onto it.
						obj.version = this.version;
					}
				}
				
			}
			else
			{
				// An empty or failed decode clears version and yields null as the result.
				this.version = string.Empty;
				obj = null;
			}

			json = null;
			yield return new EndEnumerator(obj);
		}

		/// <summary>
		/// レコード数を返す
		/// </summary>
		/// <returns>レコード数</returns>
		public virtual int RecordCount()
		{
			return 0;
		}

		/// <summary>
		/// レコード配列を返す
		/// </summary>
		/// <returns>レコード配列</returns>
		public virtual MasterDataRecord[] GetRecords()
		{
			return new MasterDataRecord[0];
		}

		/// <summary>
		/// 複数レコード配列を返す
		/// </summary>
		/// <returns>複数レコード配列</returns>
		public virtual MasterDataRecord[][] GetMultiRecords()
		{
			return null;
		}
	}
}

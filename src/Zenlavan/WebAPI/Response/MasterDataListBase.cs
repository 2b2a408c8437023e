/*
 * Holds a set of listed master data entries and decodes them one after another into an array. Each
 * entry's Decode coroutine is driven in turn, and every step it yields is passed on to the caller.
 * The result of each entry is stored at the same index as its source. The finished array is
 * yielded at the end through an EndEnumerator.
 */
namespace Zenlavan.WebAPI.Response
{
	using System;
	using System.Collections;
	using System.Runtime.Serialization;

	/// <summary>
	/// リスト型マスターデータ
	/// </summary>
	[Serializable]
	public class ListedMasterDataBase : MasterDataBase
	{
		public string info;
		public object listKey;

		public ListedMasterDataBase()
		{}

		[SLua.DoNotToLua]
		public ListedMasterDataBase(SerializationInfo si, StreamingContext ctx)
			: base(si, ctx)
		{
		}
	}

	/// <summary>
	/// リスト型マスターデータをまとめるためのリスト
	/// </summary>
	[Serializable]
	public class MasterDataListBase : SerializationBase
	{
		/// <summary>
		/// 全データの数
		/// </summary>
		public int dataNum;
		/// <summary>
		/// マスターデータを格納する配列
		/// </summary>
		public ListedMasterDataBase[] dataList;

		public MasterDataListBase()
		{}

		[SLua.DoNotToLua]
		public MasterDataListBase(SerializationInfo si, StreamingContext ctx)
			: base(si, ctx)
		{
		}

		/// <summary>
		/// データを全てデコードする
		/// </summary>
		/// <typeparam name="TMasterData">マスターデータクラスの型</typeparam>
		/// <returns>TMasterData[]</returns>
		[SLua.DoNotToLua]
		public EnhancedEnumerator DecodeAll<TMasterData>()
			where TMasterData : MasterDataBase
		{
			return this._DecodeAll<TMasterData>().AsEnhanced();
		}

		/// <summary>
		/// データを全てデコードする
		/// </summary>
		/// <typeparam name="TMasterData">マスターデータクラスの型</typeparam>
		/// <returns>TMasterData[]</returns>
		protected IEnumerator _DecodeAll<TMasterData>()
			where TMasterData : MasterDataBase
		{
			// The array is sized from dataList, not from dataNum. A null dataList gives an empty
			// array.
			TMasterData[] dataArray = new TMasterData[this.dataList != null ? this.dataList.Length : 0];
			if (this.dataList != null)
			{
				for (int i = 0; i < this.dataList.Length; ++i)
				{
					// Entries are decoded strictly in order. Entry i+1 starts only after entry i
					// has yielded its last step.
					var coroutine = this.dataList[i].Decode<TMasterData>();
					if (coroutine != null)
					{
						while(coroutine.MoveNext())
						{
							yield return coroutine.Current;
						}
						// A null or mismatched result leaves that slot null. For example, three
						// entries where the second decode fails give [a, null, c].
						dataArray[i] = coroutine.Current as TMasterData;
					}
					else
					{
						dataArray[i] = null;
					}
				}
			}
			yield return new EndEnumerator(dataArray);
		}

		/// <summary>
		/// データを全てデコードする
		/// </summary>
		/// <param name="type">マスターデータクラスの型</param>
		/// <returns>MasterDataBase[]</returns>
		public EnhancedEnumerator DecodeAll(Type type)
		{
			return this._DecodeAll(type).AsEnhanced();
		}

		/// <summary>
		/// データを全てデコードする
		/// </summary>
		/// <param name="type">マスターデータクラスの型</param>
		/// <returns>MasterDataBase[]</returns>
		protected IEnumerator _DecodeAll(Type type)
		{
			// The runtime type is checked once before the loop, because the generic overload
			// relies on its constraint instead. A rejected type ends the coroutine with no result
			// array.
			if((type == null)
				|| (type.IsSubclassOf(typeof(global::Zenlavan.WebAPI.Response.MasterDataBase)) == false))
			{
				AppDebug.DebugLog.PrintErrorZenlavan("`{0}` is not inherit from `MasterDataBase` class", (type != null) ? type.Name : "(null)");
				yield break;
			}

			MasterDataBase[] dataArray = new MasterDataBase[this.dataList != null ? this.dataList.Length : 0];
			if (this.dataList != null)
			{
				for (int i = 0; i < this.dataList.Length; ++i)
				{
					var coroutine = this.dataList[i].Decode(type);
					if (coroutine != null)
					{
						while(coroutine.MoveNext())
						{
							yield return coroutine.Current;
						}
						// The cast uses the base type, so callers must cast each element to the
						// concrete type themselves.
						dataArray[i] = coroutine.Current as MasterDataBase;
					}
					else
					{
						dataArray[i] = null;
					}
				}
			}
			yield return new EndEnumerator(dataArray);
		}
	}
}

/*
 * Reads the table of contents of a pack file, then fetches, decrypts and inflates single items
 * from it. The work runs as coroutines that yield while a loader or a worker thread is busy.
 * DecodeHeader must run first: it checks the two-byte signature, decrypts the header block, works
 * out the format version from the header size, and fills the item array and the id-to-index
 * dictionary. Every lookup, MD5 query and DecodeDataFrom* call reads that array and dictionary.
 * Each public decode wraps its work in the loader's BeginAsync/EndAsync pair and ends by yielding
 * an EndEnumerator with the result. The file also has a lock-free counting semaphore whose entries
 * record how many slots they hold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Zenlavan {

	/// <summary>
	/// パックファイルヘッダー分割型デコードクラス
	/// </summary>
	public class PackBlockDecoder {
		/// <summary>
		/// PackHead
		/// </summary>
		static readonly byte[] c_packHeadStr = new byte[]{(byte)'P',(byte)'K'};

		/// <summary>
		/// Byte width of the NUL-padded file id field in a V1 entry; the same constant is the
		/// character count of the V4 MD5 field.
		/// </summary>
		private const int c_fileIdLenMax_v1 = 32;
		/// <summary>
		/// File id field width for V2 and later entries, in bytes.
		/// </summary>
		private const int c_fileIdLenMax_v2 = 256;

		/// <summary>
		/// パックデータの情報
		/// </summary>
		public struct PackDataInfo {
			/// <summary>
			/// _version holds the version detected for the whole header, so every entry of one pack
			/// carries the same number; _decompressSize is 0 for V1 entries and _md5Str is empty
			/// before V4.
			/// </summary>
			public int	_version;
			public string	_fileId;
			public int	_pos;
			public int	_size;
			/// <summary>
			/// Points at another entry whose file id becomes the decryption key; whether 0 counts
			/// as an alias depends on _version (see _decodeDataFromIndexIn).
			/// </summary>
			public int	_aliasIndex;
			public int	_decompressSize;
			public string	_md5Str;
			public PackDataInfo(int version,string fileId, int pos, int size, int aliasIndex, int decompressSize, string md5Str) {
				_version	= version;
				_fileId		= fileId;
				_pos		= pos;
				_size		= size;
				_aliasIndex	= aliasIndex;
				_decompressSize	= decompressSize;
				_md5Str		= md5Str;
			}
			/// <summary>
			/// A default-constructed info has size 0, so the not-found paths of the lookups return
			/// a value for which this is false; a real entry of zero bytes reads the same way.
			/// </summary>
			public bool isData() {
				return (0!=_size);
			}
		}
		/// <summary>
		/// Replaced as a whole by each successful header decode; null until then, which
		/// GetPackDataSize reports as 0 items.
		/// </summary>
		private PackDataInfo[]	_packDataInfoList	= null;
		/// <summary>
		/// パック内の要素を保持した数を取得します。
		/// </summary>
		/// <returns>パック内のアイテム数</returns>
		public int GetPackDataSize() {
			return (_packDataInfoList==null ? 0 : _packDataInfoList.Length);
		}
		/// <summary>
		/// アイテムが指すIDを配列で取得します。
		/// </summary>
		/// <returns>アイテムが指すID</returns>
		public List<string> GetFileIdList() {
			// Ids come out in dictionary key order, and an id that appeared more than once in the
			// header is listed once.
			List<string>	list	= new List<string>();
			foreach(string fileId in _fileId2IndexHash.Keys) {
				list.Add(fileId);
			}
			return list;
		}

		/// <summary>
		/// ファイルIDからアイテムへのハッシュ
		/// </summary>
		private Dictionary<string,int>	_fileId2IndexHash	= new Dictionary<string,int>();
		/// <summary>
		/// パッキング内のファイルID（アイテムの文字列）を検索してインデックス値を取得します。
		/// 格納されていない場合は負数を返します。
		/// </summary>
		/// <param name="fileId">検索するファイルID</param>
		/// <returns>インデックス値</returns>
		public int FindPackDataIndexFromFileId(string fileId) {
			int	index;
			if(!_fileId2IndexHash.TryGetValue(fileId,out index)) {
				return -1;
			}
			return index;
		}

		/// <summary>
		/// アイテムの情報
		/// </summary>
		public PackDataInfo GetPackDataInfoFromIndex(int index) {
			int	size	= GetPackDataSize();
			// Out-of-range indices, including any call before DecodeHeader, log a warning and
			// return a default info whose isData() is false instead of throwing.
			if(0>index || size<=index) {
				AppDebug.DebugLog.PrintWarningZenlavan("Error getPackDataInfo Index "+index+"/"+size);
				return new PackDataInfo();
			}
			return _packDataInfoList[index];
		}
		/// <summary>
		/// アイテムの情報
		/// </summary>
		public PackDataInfo GetPackDataInfoFromFileId(string fileId) {
			int	index	= FindPackDataIndexFromFileId(fileId);
			if(0>index) {
				AppDebug.DebugLog.PrintWarningZenlavan("Error not found getPackDataInfoFromFileId fileId "+fileId);
				return new PackDataInfo();
			}
			return _packDataInfoList[index];
		}

		/// <summary>
		/// デコードしたデータポインタの扱い方
		/// </summary>
		public enum DecodeDataType {
			/// <summary>
			/// コピーで扱う
			/// </summary>
			COPY		= 0,
			/// <summary>
			/// 直でアクセス
			/// </summary>
			DIRECT		= 1,
			/// <summary>
			/// エイリアスを無視して直アクセス
			/// </summary>
			DIRECT_NO_ALIAS	= 2,
		}

		/// <summary>
		/// Version enumeration.
		/// </summary>
		private enum Version {
			/// <summary>
			/// The numeric values matter because versions are compared with &lt; and &lt;=; V3 and
			/// V4 can only come from the 2-byte version field in the header.
			/// </summary>
			V1	= 1,
			V2	= 2,
			V3	= 3,
			V4	= 4,	// with md5
		};

		/// <summary>
		/// Packヘッダーの情報を投入
		/// </summary>
		public EnhancedEnumerator DecodeHeader(IPackLoader packLoader,string key,PackLoaderOption packLoaderOption=null) {
			return _DecodeHeader(packLoader,key,packLoaderOption).AsEnhanced();
		}
		/// <summary>
		/// Packヘッダーの情報を投入
		/// </summary>
		protected IEnumerator _DecodeHeader(IPackLoader packLoader,string key,PackLoaderOption packLoaderOption) {
			// A null loader ends the coroutine with no EndEnumerator, so the caller gets no result
			// value.
			if (packLoader == null) yield break;

			// The using block disposes the release helper on every exit, including the early yield
			// break paths below.
			using (new AutoReleasePackLoader(packLoader)) {
				Nullable<bool> off;
				{
					EnhancedEnumerator coroutine = packLoader.BeginAsync();
					while (coroutine.MoveNext()) {
						yield return coroutine.Current;
					}
					// BeginAsync reports success through the value left in Current after it
					// finishes; anything other than true skips both the decode and EndAsync.
					off = coroutine.Current as Nullable<bool>;
				}
				if (!off.HasValue || !off.Value) yield break;	// not begin

				EnhancedEnumerator coroutine2 = decodeHeaderIn(packLoader,key,packLoaderOption);
				while (coroutine2.MoveNext()) {
					yield return coroutine2.Current;
				}
				// The result is taken before EndAsync runs, so the loader is closed whether or not
				// decoding succeeded.
				Nullable<bool>	result	= coroutine2.Current as Nullable<bool>;

				{
					EnhancedEnumerator coroutine = packLoader.EndAsync();
					while (coroutine.MoveNext()) {
						yield return coroutine.Current;
					}
				}

				yield return new EndEnumerator(result);
			}
		}
		/// <summary>
		/// Packヘッダーの情報を投入
		/// </summary>
		private EnhancedEnumerator decodeHeaderIn(IPackLoader packLoader, string key, PackLoaderOption packLoaderOption) {
			return _decodeHeaderIn(packLoader, key, packLoaderOption).AsEnhanced();
		}
		/// <summary>
		/// Packヘッダーの情報を投入
		/// </summary>
		private IEnumerator _decodeHeaderIn(IPackLoader packLoader, string key, PackLoaderOption packLoaderOption) {
			// check Pack header
			int			index	= 0;
			{
				// Reads the first two bytes and compares them with the "PK" signature; from here
				// index tracks the absolute file offset of the next field.
				EnhancedEnumerator coroutine = packLoader.LoadCopyByte(index,c_packHeadStr.Length);
				while (coroutine.MoveNext()) {
					yield return coroutine.Current;
				}
				byte[]	tempBin	= coroutine.Current as byte[];
				if(null==tempBin) {
					yield return new EndEnumerator(false);
					yield break;
				}

				index += c_packHeadStr.Length;
				for(int i=0;i<c_packHeadStr.Length;i++) {
					if(tempBin[i]!=c_packHeadStr[i]) {
						AppDebug.DebugLog.PrintWarningZenlavan("No PACK File("+key+")");
						yield return new EndEnumerator(false);
						yield break;
					}
				}
			}

			// size pack
			{
				EnhancedEnumerator coroutine = packLoader.LoadCopyByte(index,4);
				while (coroutine.MoveNext()) {
					yield return coroutine.Current;
				}
				byte[]	tempBin	= coroutine.Current as byte[];
				if(null==tempBin) {
					yield return new EndEnumerator(false);
					yield break;
				}
				// headSize is the length of the whole header counted from file offset 0, so it
				// includes the 6 bytes already read; values outside 0..10,000,000 are rejected
				// before a buffer is sized from them.
				int	headSize	= PackUtility.GetIntFromBytes_LE(tempBin,0);
				index	+= 4;
				if(0>headSize || 10000000<headSize) {
					AppDebug.DebugLog.PrintWarningZenlavan("Error HeadSize("+key+","+headSize+")");
					yield return new EndEnumerator(false);
					yield break;
				}

				// read head
				coroutine = packLoader.LoadCopyByte(index,headSize-index);
				while (coroutine.MoveNext()) {
					yield return coroutine.Current;
				}
				// headBin holds the bytes from file offset 6 up to headSize, so headIndex is an
				// offset into headBin while index still counts from the file start; the two differ
				// by 6 throughout.
				byte[]	headBin	= coroutine.Current as byte[];
				if(null==headBin) {
					yield return new EndEnumerator(false);
					yield break;
				}
				int headIndex = 0;
				// decode head
				if(headSize>index) {
					// The header block is decrypted in headBin on a job, using the pack key, the
					// CryptEx flag and the pack version from the option. The coroutine yields
					// CriticalEnumerator until the job completes and fails if the job reports
					// failure.
					JobManager.DataTaskPackCrypt	task	= JobManager.GetInstance().AddCreateDataTaskPackCrypt(
						false,headBin,key,headIndex,headSize-index, PackLoaderOption.IsEnableCryptEx(packLoaderOption), PackLoaderOption.GetPackVersion(packLoaderOption),null);
					if(null==task) {
						yield return new EndEnumerator(false);
						yield break;
					}
					while (!task.IsCompleted) {	// crypt
						yield return new CriticalEnumerator();
					}
					if(!task.IsSucceeded) {
						yield return new EndEnumerator(false);
						yield break;
					}
				}
				// version
				Version	version = Version.V1;

				// The first decrypted field is the item count, accepted only in 0..10,000.
				int	packSize	= PackUtility.GetIntFromBytes_LE(headBin,headIndex);
				headIndex	+= 4;
				index		+= 4;
				if(0>packSize || 10000<packSize) {
					AppDebug.DebugLog.PrintWarningZenlavan("Error PackSize("+key+","+packSize+")");
					yield return new EndEnumerator(false);
					yield break;
				}
				PackDataInfo[]	infoList	= new PackDataInfo[packSize];
				const int v1Size = 44;	// pos(4byte)size(4byte)aliasIndex(4byte)fileId(32byte)
				const int v2Size = 280;	// +(decompressSize(4byte)reserve(8byte)) fileId(256byte)
										// +(md5(32byte))
				const int v4Size = 312;
				int		fileIdLenMax= 0;
				// tempRealHeadSize is the byte count after the count field. With 3 items, 946
				// (3*312+10) gives diffSize4 = 10, so the version is read from the header; 850
				// (3*280+10) does the same through diffSize2. 840 gives diffSize2 = 0 and means V2
				// with no version block, 132 (3*44) means V1, and any other size is rejected.
				int		tempRealHeadSize	= (headSize-index);
				int		diffSize2			= tempRealHeadSize-(v2Size*packSize);
				int		diffSize4			= tempRealHeadSize-(v4Size*packSize);
				if(diffSize2==10 || diffSize4==10) {
					// The version block is a 2-byte little-endian number followed by 8 skipped
					// bytes, and both cursors advance together; the number read becomes the
					// version as is.
					version = (Version)PackUtility.GetShortFromBytes_LE(headBin, headIndex);
					headIndex	+= 2;
					index		+= 2;
					headIndex	+= 8;
					index		+= 8;
					fileIdLenMax = c_fileIdLenMax_v2;
				}
				else if(diffSize2==0) {
					version = Version.V2;
					fileIdLenMax = c_fileIdLenMax_v2;
				}
				else if(tempRealHeadSize==v1Size*packSize) {
					version = Version.V1;
					fileIdLenMax	= c_fileIdLenMax_v1;
				}
				else {
					AppDebug.DebugLog.PrintWarningZenlavan("Error Unknown HeadSize("+key+","+headSize+")");
					yield return new EndEnumerator(false);
					yield break;
				}

				// Entry fields are read in this order: file id (fileIdLenMax bytes, cut at the
				// first NUL, each byte taken as one char), then pos, size and aliasIndex as 4-byte
				// little-endian ints. Versions above V1 add the decompressed size and 8 reserved
				// bytes, and V4 on adds 32 MD5 characters, giving 44, 280 and 312 bytes per entry.
				for(int i=0;i<packSize;i++) {
					StringBuilder	sb	= new StringBuilder();
					for(int j=0;j<fileIdLenMax;j++) {
						char	c	= (char)headBin[headIndex+j];
						if(0==c)
  							break;
  						sb.Append(c);
					}
					string	fileId	= sb.ToString();
					// Advances by the full field width wherever the NUL was, so the following
					// fields stay aligned.
					headIndex += fileIdLenMax;
					int pos = PackUtility.GetIntFromBytes_LE(headBin,headIndex);
					headIndex += 4;
					int size = PackUtility.GetIntFromBytes_LE(headBin,headIndex);
					headIndex += 4;
					int aliasIndex = PackUtility.GetIntFromBytes_LE(headBin,headIndex);
					headIndex += 4;
					string	md5Str	= string.Empty;
					int decompressSize;
  					if(Version.V1 < version) {
						decompressSize = PackUtility.GetIntFromBytes_LE(headBin,headIndex);
						headIndex += 4;
						headIndex += 8;	// reserve
						if(Version.V4 <= version) {
							StringBuilder	sb2	= new StringBuilder();
							// The MD5 field is copied for all 32 bytes without stopping at a NUL.
							for(int j=0;j<c_fileIdLenMax_v1;j++) {
								char	c	= (char)headBin[headIndex+j];
								sb2.Append(c);
							}
							md5Str	= sb2.ToString();
							headIndex += c_fileIdLenMax_v1;
						}
					}
					else {
						decompressSize = 0;
					}
					infoList[i]	= new PackDataInfo(
						(int)version,
						fileId,
						pos,
						size,
						aliasIndex,
						decompressSize,
						md5Str
						);
				}
				// The table is only published once every entry has parsed; any earlier failure
				// leaves the previous table and dictionary as they were.
				_packDataInfoList	= infoList;

				// set hash
				_fileId2IndexHash.Clear();
				for(int i=0;i<infoList.Length;i++) {
					// With duplicate ids the first index wins, and later entries with that id can
					// only be reached by index.
					if(_fileId2IndexHash.ContainsKey(infoList[i]._fileId)) {
						AppDebug.DebugLog.PrintErrorZenlavan("Duplicate FileId:" + infoList[i]._fileId);
						continue;
					}
					_fileId2IndexHash.Add(infoList[i]._fileId, i);
				}
			}
			yield return new EndEnumerator(true);
		}
		/// <summary>
		/// Packアイテム毎の情報からバイナリを取得
		/// 取得タイプでコピーバージョンか直アドレスバージョンか指定を行う
		/// </summary>
		public EnhancedEnumerator DecodeDataFromIndex(IPackLoader packLoader, DecodeDataType copyDataType, int index, PackLoaderOption packLoaderOption=null) {
			return _DecodeDataFromIndex(packLoader, copyDataType, index, packLoaderOption).AsEnhanced();
		}
		/// <summary>
		/// Packアイテム毎の情報からバイナリを取得
		/// 取得タイプでコピーバージョンか直アドレスバージョンか指定を行う
		/// </summary>
		protected IEnumerator _DecodeDataFromIndex(IPackLoader packLoader, DecodeDataType copyDataType, int index, PackLoaderOption packLoaderOption) {
			using (new AutoReleasePackLoader(packLoader)) {
				Nullable<bool> off;
				{
					EnhancedEnumerator coroutine = packLoader.BeginAsync();
					while (coroutine.MoveNext()) {
						yield return coroutine.Current;
					}
					off = coroutine.Current as Nullable<bool>;
				}
				// Same Begin/End bracket as header decoding; a failed BeginAsync ends without any
				// EndEnumerator.
				if (!off.HasValue || !off.Value) yield break;	// not begin

				EnhancedEnumerator coroutine2 = decodeDataFromIndexIn(packLoader,copyDataType,index,packLoaderOption);
				while (coroutine2.MoveNext()) {
					yield return coroutine2.Current;
				}
				byte[]	result	= coroutine2.Current as byte[];

				{
					EnhancedEnumerator coroutine = packLoader.EndAsync();
					while (coroutine.MoveNext()) {
						yield return coroutine.Current;
					}
				}

				yield return new EndEnumerator(result);
			}
		}
		/// <summary>
		/// PackファイルIDからバイナリを取得
		/// 取得タイプでコピーバージョンか直アドレスバージョンか指定を行う
		/// </summary>
		public EnhancedEnumerator DecodeDataFromFileId(IPackLoader packLoader, DecodeDataType copyDataType, string fileId, PackLoaderOption packLoaderOption=null) {
			return _DecodeDataFromFileId(packLoader, copyDataType, fileId, packLoaderOption).AsEnhanced();
		}
		/// <summary>
		/// PackファイルIDからバイナリを取得
		/// 取得タイプでコピーバージョンか直アドレスバージョンか指定を行う
		/// </summary>
		protected IEnumerator _DecodeDataFromFileId(IPackLoader packLoader, DecodeDataType copyDataType, string fileId, PackLoaderOption packLoaderOption) {
			// Resolves the id through the dictionary built by DecodeHeader; an unknown id ends
			// without a result value and without touching the loader.
			int			index	= FindPackDataIndexFromFileId(fileId);
			if(0>index) {
				AppDebug.DebugLog.PrintWarningZenlavan("Error not found decodeDataFromFileId fileId "+fileId);
				yield break;
			}

			// Goes through the public index decode, so the BeginAsync/EndAsync bracket is applied
			// once here, and its last value is forwarded.
			EnhancedEnumerator coroutine = DecodeDataFromIndex(packLoader,copyDataType,index,packLoaderOption);
			while (coroutine.MoveNext()) {
				yield return coroutine.Current;
			}
			yield return new EndEnumerator(coroutine.Current);
		}
		/// <summary>
		/// Packアイテム毎の情報からバイナリを取得の外部ファイル読み込みの中の人
		/// 取得タイプでコピーバージョンか直アドレスバージョンか指定を行う
		/// </summary>
		private EnhancedEnumerator decodeDataFromIndexIn(IPackLoader packLoader, DecodeDataType copyDataType, int index, PackLoaderOption packLoaderOption) {
			return _decodeDataFromIndexIn(packLoader, copyDataType, index, packLoaderOption).AsEnhanced();
		}
		/// <summary>
		/// Packアイテム毎の情報からバイナリを取得の外部ファイル読み込みの中の人
		/// 取得タイプでコピーバージョンか直アドレスバージョンか指定を行う
		/// </summary>
		private IEnumerator _decodeDataFromIndexIn(IPackLoader packLoader, DecodeDataType copyDataType, int index, PackLoaderOption packLoaderOption) {
			// An invalid index or a size-0 entry ends with no result at all, unlike the later
			// failures, which yield EndEnumerator(null).
			PackDataInfo	packDataInfo	= GetPackDataInfoFromIndex(index);
			if(!packDataInfo.isData()) {
				yield break;
			}

			string		fileId			= packDataInfo._fileId;
			int			pos				= packDataInfo._pos;
			int			size			= packDataInfo._size;
			int			aliasIndex		= packDataInfo._aliasIndex;

			// The crypt version comes from the loader option, not from the entry's _version.
			PackUtility.Version	version	= PackLoaderOption.GetPackVersion(packLoaderOption);

			if(0>pos) {
				AppDebug.DebugLog.PrintWarningZenlavan("Error PackPos("+fileId+","+pos+")");
				yield break;
			}
			if(0>size) {
				AppDebug.DebugLog.PrintWarningZenlavan("Error PackSize("+fileId+","+size+")");
				yield break;
			}
			// COPY reads with LoadCopyByte; DIRECT and DIRECT_NO_ALIAS use LoadRefByte.
			EnhancedEnumerator coroutine = (copyDataType==DecodeDataType.COPY ? packLoader.LoadCopyByte(pos,size) : packLoader.LoadRefByte(pos,size));
			while (coroutine.MoveNext()) {
				yield return coroutine.Current;
			}
			byte[] dataBin = coroutine.Current as byte[];
			if(null==dataBin) {
				yield return new EndEnumerator(null);
				yield break;
			}

			bool	alias;
  			// From V4 on, an aliasIndex of 0 or more marks an alias, so entry 0 can be an alias
  			// target. Older packs treat only positive values as aliases, so 0 there means none. A
  			// negative value is never an alias.
  			if((int)Version.V4 <= packDataInfo._version) {
				alias = (0 <= aliasIndex);
			}
			else {
				alias = (0<aliasIndex);
			}
			// Processing is skipped only for DIRECT_NO_ALIAS on an aliased entry, which returns
			// the bytes as loaded; every other case decrypts and, where sizes say so, inflates.
			if(copyDataType!=DecodeDataType.DIRECT_NO_ALIAS || !alias) {
				string	key;
  				if(alias) {
					PackDataInfo	aliasPackDataInfo	= GetPackDataInfoFromIndex(aliasIndex);
					if(!aliasPackDataInfo.isData()) {
						AppDebug.DebugLog.PrintWarningZenlavan("Error Not found Alias("+aliasIndex+")");
						yield return new EndEnumerator(null);
						yield break;
					}
					// An aliased entry is decrypted with the target entry's file id as key instead
					// of its own.
					key	= aliasPackDataInfo._fileId;
				}
  				else {
					key	= fileId;
				}

				// crypt、unzip
				TaskManager.Task	task	= new TaskManager.Task((task_parameter) => {
					// crypt
					if(0<size && !PackUtility.CryptBlockDataFromKey(false,dataBin,0,size,key,version)) {
						dataBin	= null;
						return;
					}
					// unzip
					if(0<packDataInfo._decompressSize) {
						// A positive _decompressSize gives the expected output length for
						// GZInflate; a null or empty result counts as failure.
						byte[]	work	= PluginInterface.GZInflate(packDataInfo._decompressSize,dataBin,dataBin.Length,false);
						if(null==work || 0==work.Length) {
							AppDebug.DebugLog.PrintWarningZenlavan("Error Decompress({0})",fileId);
							dataBin	= null;
							return;
						}
						dataBin	= work;
					}
				});
				// The task reassigns the captured dataBin, so the value yielded after the wait is
				// the processed buffer, or null if either step failed; a task the job manager
				// refuses also yields null.
				if(!JobManager.GetInstance().AddProcessThreadTask(task)) {
					yield return new EndEnumerator(null);
					yield break;
				}
				while(!task.IsCompleted) {
					yield return new CriticalEnumerator();
				}
			}
			yield return new EndEnumerator(dataBin);
		}
		/// <summary>
		/// ファイルIDからMD5文字列を取得
		/// </summary>
		public string GetMD5FromFileId(string fileId) {
			// Unknown ids return an empty string after a warning; empty entries and packs older
			// than V4 also give an empty string.
			int	index	= FindPackDataIndexFromFileId(fileId);
			if(0>index) {
				AppDebug.DebugLog.PrintWarningZenlavan("Error not found GetMD5FromFileId fileId "+fileId);
				return string.Empty;
			}
  			return GetMD5FromIndex(index);
		}
		/// <summary>
		/// インデックスからMD5文字列を取得
		/// </summary>
		public string GetMD5FromIndex(int index) {
			PackDataInfo	packDataInfo	= GetPackDataInfoFromIndex(index);
			if(!packDataInfo.isData()) {
				return string.Empty;
			}
			return packDataInfo._md5Str;
		}
	}

	/// <summary>
	/// セマフォ情報
	/// </summary>
	public class Semaphore {
		/// <summary>
		/// Starts with no slots in use; max is the total count shared by all entries.
		/// </summary>
		public Semaphore(int max) {
			_maxSemaphore		= max;
		}
		/// <summary>
		/// ロック可能数の最大値
		/// </summary>
		public int MaxSemaphore {
			get {
				return _maxSemaphore;
			}
			set {
				// Raising the limit is always allowed; lowering it is refused while any slot is
				// held.
				if(0!=_useSemaphore && _maxSemaphore>value) {
					AppDebug.DebugLog.PrintErrorZenlavan("Semaphore can not only be increased or when unused.");
					return;
				}
				_maxSemaphore	= value;
			}
		}
		/// <summary>
		/// 利用中スマファ数
		/// </summary>
		public int SemaphoreUsage {
			get {
				return _useSemaphore;
			}
		}
		/// <summary>
		/// スマファ数をリセット
		/// </summary>
		public void ResetSemaphore() {
			// Sets usage to 0 without touching entries still held; releasing those later would
			// push the counter negative, which ReleaseSemaphore resets to 0.
			_useSemaphore	= 0;
		}
		/// <summary>
		/// ロック可能かを調べる
		/// </summary>
		public bool IsUsableSemaphore() {
			return (_useSemaphore < _maxSemaphore);
		}
		/// <summary>
		/// セマフォオブジェクトを取得
		/// </summary>
		public Entry GetSemaphore(int size=1) {
			// Does not block: it returns null at once when the request cannot fit. For example,
			// with max 4, 3 in use and size 2, 4-3 = 1 < 2, so the result is null.
			if(0>=size) {
				AppDebug.DebugLog.PrintErrorZenlavan("getSemaphore Invalid requested semaphore size.");
				return null;
			}

			// Compare-and-swap loop: reads the counter, checks for room, and stores used+size only
			// if no other thread changed the counter in between; otherwise it retries with fresh
			// values. A size above the maximum can never fit and fails outright.
			while(true) {
				int	maxSemaphore	= _maxSemaphore;
				if(size>maxSemaphore) {
					AppDebug.DebugLog.PrintErrorZenlavan("getSemaphore Size of the semaphore is greater than the upper limit.");
					return null;
				}

				int useSemaphore0	= _useSemaphore;
				int useSemaphore1	= useSemaphore0+size;

				if(maxSemaphore-useSemaphore0<size) {
					return null;
				}

				if(useSemaphore0 == System.Threading.Interlocked.CompareExchange(ref _useSemaphore,useSemaphore1,useSemaphore0)) {
					break;
				}
			}

			return new Entry(size);
		}
		/// <summary>
		/// セマフォオブジェクトを解放
		/// </summary>
		public bool ReleaseSemaphore(ref Entry entry) {
			if(null==entry) {
				return false;
			}
			// Subtracts the entry's count atomically; a negative result is reset to 0 only if no
			// other thread moved the counter in the meantime.
			int	ret	= System.Threading.Interlocked.Add(ref _useSemaphore,-entry.Count);
			if(0>ret) {
				System.Threading.Interlocked.CompareExchange(ref _useSemaphore,0,ret);
				AppDebug.DebugLog.PrintErrorZenlavan("releaseSemaphore Invalid semaphore counter");
			}
			// Clearing the caller's reference makes a second release through the same variable
			// return false.
			entry = null;
			return true;
		}

		/// <summary>
		/// セマフォのエントリー情報
		/// </summary>
		public class Entry {
			public Entry(int count) {
				Count	= count;
			}
			public int	Count	{get;protected set;}
		}
		/// <summary>
		/// 自動解放エントリークラス
		/// </summary>
		public class AutoEntry : IDisposable {
			/// <summary>
			/// Takes ownership of the entry and nulls the caller's variable, so only this object
			/// releases it.
			/// </summary>
			public AutoEntry(Semaphore semaphore, ref Semaphore.Entry entry) {
				this.semaphore	= semaphore;
				this.entry		= entry;
				entry			= null;
			}
			public bool IsEntry {
				get { return (null!=entry); }
			}

			/// <summary>
			/// 自動解放
			/// </summary>
			~AutoEntry() {
				// The finalizer also releases, so an entry that is never disposed is returned when
				// the object is collected, on the finalizer thread.
				Dispose(false);
			}
			/// <summary>
			/// 明示的に解放
			/// </summary>
			public void Dispose() {
				Dispose(true);
			}
			/// <summary>
			/// 解放処理
			/// </summary>
			public void Dispose(bool disposeManagedResources) {
				// Releases at most once: ReleaseSemaphore nulls entry and semaphore is cleared, so
				// later calls do nothing and IsEntry becomes false.
				if(null!=semaphore && null!=entry) {
					semaphore.ReleaseSemaphore(ref entry);
					semaphore	= null;
				}
			}

			/// <summary>
			/// スマファ
			/// </summary>
			protected Semaphore semaphore;
			protected Semaphore.Entry entry;
		}

		/// <summary>
		/// ロック可能数
		/// </summary>
		protected int	_useSemaphore;
		protected int	_maxSemaphore;
	}

}

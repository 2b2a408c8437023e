using UnityEngine;

using System;
using System.Text;
using System.Collections.Generic;

namespace Zenlavan
{
	/// <summary>
	/// WWWクラスのラッパー。Resources.Loadも利用可能な拡張を施す。
	/// </summary>
	public class WWWResources : IDisposable
	{
		/// <summary> リソースタイプ </summary>
		protected enum ResourceType
		{
			None,		/// <summary> 何もなし </summary>
			Resources,	/// <summary> Resources から所得 </summary>
			WWW,		/// <summary> Unity WWW クラスを使用。File Scheme/ HTTP による取得 </summary>
			VirtualScheme, /// <summary> Virtual Scheme (virtual://) </summary>
		}

		/// <summary> Unity WWW </summary>
		protected	WWW								_www						= null;
		/// <summary> リソースタイプ </summary>
		protected	ResourceType					_resourceType				= ResourceType.None;
		/// <summary> リソースの bytes </summary>
		protected	byte[]							_resourcesBytes				= null;
		/// <summary> Textアセットが存在しない場合 </summary>
		protected	bool							_nullTextAsset				= false;
		/// <summary> TextAsset </summary>
		protected	TextAsset						_resourcesTextAsset			= null;
		/// <summary> リソースロード用のリクエスト </summary>
		protected	ResourceRequest					_resourcesRequest			= null;
		/// <summary> URL </summary>
		protected	string							_url						= null;

		/// <summary> 仮想スキーマ処理タスク </summary>
		protected	VirtualSchemeProcessTask		_virtualSchemeProcessTask	= null; 
		/// <summary> text キャッシュ </summary>
		protected	string							_virtualSchemeProcessResultTextCache = null;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="url">URL</param>
		public WWWResources( string url )
		{
			url = initialize( url, null, null );
			if( _resourceType == ResourceType.WWW )
			{
				_www = new WWW( url );
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="url">URL</param>
		/// <param name="form">POST データ</param>
		public WWWResources( string url, WWWForm form )
		{
			url = initialize( url, form.data, form.headers );
			if( _resourceType == ResourceType.WWW )
			{
				_www = new WWW( url, form );
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="url">URL</param>
		/// <param name="postData">POST データ</param>
		public WWWResources( string url, byte[] postData )
		{
			url = initialize( url, postData, null );
			if( _resourceType == ResourceType.WWW )
			{
				_www = new WWW( url, postData );
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="url">URL</param>
		/// <param name="postData">POST データ</param>
		/// <param name="headers">ヘッダ</param>
		public WWWResources( string url, byte[] postData, Dictionary<string, string> headers )
		{
			url = initialize( url, postData, headers );
			if( _resourceType == ResourceType.WWW )
			{
				_www = new WWW( url, postData, headers );
			}
		}

		/// <summary>
		/// 仮想スキーマ処理デリゲート
		/// </summary>
		protected static VirtualSchemeProcessTask.ProcessDelegate _virtualSchemeProcess = null;
		
		/// <summary>
		/// 仮想スキーマ処理を設定/取得します。
		/// </summary>
		public static VirtualSchemeProcessTask.ProcessDelegate VirtualSchemeProcess
		{
			get { return _virtualSchemeProcess; }
			set { _virtualSchemeProcess = value; }
		}

		/// <summary>
		/// 仮想スキーマ処理を設定します。
		/// </summary>
		/// <param name="process">仮想スキーマ処理</param>
		public static void SetVirtualSchemeProcess( VirtualSchemeProcessTask.ProcessDelegate process )
		{
			VirtualSchemeProcess = process;
		}

		/// <summary>
		/// 仮想スキーマ処理を設定します。
		/// </summary>
		/// <remarks>
		/// HTTPヘッダー等を必要としないアプリ向けです。
		/// </remarks>
		/// <param name="process">仮想スキーマ処理</param>
		public static void SetVirtualSchemeProcess( VirtualSchemeProcessTask.ProcessSimpleDelegate process )
		{
			// This wraps the simple handler into the full signature. Post data and headers are
			// dropped. The handler is static and shared by every instance.
			VirtualSchemeProcess = (Uri uri, byte[] postData, Dictionary<string, string> headers) =>
			{
				return process( uri );
			};
		}

		/// <summary>
		/// 処理中のリソースの状態を取得します。
		/// </summary>
		/// <value>読み込みが完了している場合は true、それ以外の場合は false です。</value>
		public bool isDone
		{
			get
			{
				switch( _resourceType )
				{
					case ResourceType.Resources:
						if( _resourcesRequest != null )
						{
							return _resourcesRequest.isDone;
						}
						break;
					case ResourceType.WWW:
						if( _www != null )
						{
							return _www.isDone;
						}
						break;
					case ResourceType.VirtualScheme:
						if( _virtualSchemeProcessTask != null )
						{
							return _virtualSchemeProcessTask.IsCompleted;
						}
						break;
				}

				// Reached when no request, downloader or task exists: a synchronous resource load,
				// a failed background request, a virtual task that could not be queued, or after
				// Dispose. All of these report done.
				return true;
			}
		}

		/// <summary>
		/// 読み込み途中で発生したエラーに関する情報を取得します。
		/// </summary>
		/// <value>error メッセージ、または null です。</value>
		public string error
		{
			get
			{
				// Checked before the WWW error so a missing asset always wins. Virtual-scheme
				// failures never produce an error string.
				if( _nullTextAsset == true )
				{
					return "TextAsset is null";
				}

				if( _resourceType == ResourceType.WWW && _www != null )
				{
					return _www.error;
				}

				return null;
			}
		}

		/// <summary>
		/// ダウンロードしたデータサイズを返します。
		/// </summary>
		public int size
		{
			get
			{
				switch( _resourceType )
				{
					case ResourceType.Resources:
						byte[] bytes = getResourcesBytes();
						return bytes == null ? 0 : bytes.Length;
					case ResourceType.WWW:
						if( _www != null )
						{
							return _www.size;
						}
						break;
					case ResourceType.VirtualScheme:
						// This stays 0 until the task completes, even if the handler has already
						// produced data.
						if( _virtualSchemeProcessTask != null && _virtualSchemeProcessTask.IsCompleted == true )
						{
							var result = _virtualSchemeProcessTask.Result;
							if( result == null || result.Bytes == null ) return 0;
							return result.Bytes.Length;
						}
						break;
				}
				return 0;
			}
		}

		/// <summary>
		/// リソースのバイナリデータを所得します。
		/// </summary>
		public byte[] bytes
		{
			get
			{
				switch( _resourceType )
				{
					case ResourceType.Resources:
						return getResourcesBytes();
					case ResourceType.WWW:
						if( _www != null ) return _www.bytes;
						break;
					case ResourceType.VirtualScheme:
						if( _virtualSchemeProcessTask != null && _virtualSchemeProcessTask.IsCompleted == true )
						{
							var result = _virtualSchemeProcessTask.Result;
							if( result != null ) return result.Bytes;
						}
						break;
				}

				return null;
			}
		}

		/// <summary>
		/// ダウンロードの進捗度
		/// </summary>
		/// <value>0.0 (要求前) と 1.0 (ダウンロード完了) の範囲の値です。</value>
		public float progress
		{
			get
			{	
				switch( _resourceType )
				{
					case ResourceType.Resources:
						if( _resourcesRequest != null ) return _resourcesRequest.progress;
						break;
					case ResourceType.WWW:
						if( _www != null ) return _www.progress;
						break;
				}

				// A virtual-scheme load and a synchronous resource load both report 0 here even
				// when finished.
				return 0.0f;
			}
		}

		/// <summary>
		/// Textで所得
		/// </summary>
		public string text
		{
			get
			{
				switch( _resourceType )
				{
				case ResourceType.Resources:
					TextAsset textAsset = getResourcesTextAsset();
					if( null != textAsset )
					{
						return textAsset.text;
					}
					break;
				case ResourceType.WWW:
					if( _www != null ) return _www.text;
					break;
				case ResourceType.VirtualScheme:
					// The first computed text is cached, including the empty string after a
					// failure, so a failing decode is not retried.
					if( _virtualSchemeProcessResultTextCache != null ) return _virtualSchemeProcessResultTextCache;
					if( _virtualSchemeProcessTask != null && _virtualSchemeProcessTask.IsCompleted == true )
					{
						try
						{
							var result = _virtualSchemeProcessTask.Result;
							// A result with null Bytes yields empty text even when Text was set. A
							// non-null Text takes priority over decoding Bytes as UTF-8.
							if( result != null && result.Bytes != null )
							{
								if( result.Text != null )
								{
									_virtualSchemeProcessResultTextCache = result.Text;
								}
								else
								{
									_virtualSchemeProcessResultTextCache = Encoding.UTF8.GetString( result.Bytes );
								}
							}
							else
							{
								_virtualSchemeProcessResultTextCache = string.Empty;
							}
						}
						catch( Exception e )
						{
							AppDebug.DebugLog.PrintErrorZenlavan( e.ToString() );
							_virtualSchemeProcessResultTextCache = string.Empty;
						}

						return _virtualSchemeProcessResultTextCache;
					}
					break;
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// URL
		/// </summary>
		public string url
		{
			get{ return _url; }
		}

		/// <summary>
		/// Unity WWW の所得
		/// </summary>
		public WWW www
		{
			get{ return _www; }
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="url">URL</param>
		/// <param name="postData">POST データ</param>
		/// <param name="headers">ヘッダ</param>
		/// <returns>Unity WWWコンストラクタに渡すURL</returns>
		string initialize( string url, byte[] postData, Dictionary<string, string> headers )
		{
			_url = url;
			if( 0 >= url.Length )
			{
				_resourceType = ResourceType.WWW;
				return "file://" + url;
			}
		
			url = url.Replace( "\\", "/" );

			bool isFilePath = false;

			switch( url[0] )
			{
				case 'f':
					isFilePath = url.StartsWith( "file://" );
					break;
				case 'h':
					// http, https
					break;
				case 'j':
					isFilePath = url.StartsWith( "jar:file://" );
					break;
				case 'r':
					bool resource_async = url.StartsWith( "resources_async://" );
					if( resource_async || url.StartsWith( "resources://" ) )
					{
						// resources:// または resources_async://

						_resourceType = ResourceType.Resources;

						int n = url.IndexOf( '?' );
						if( 0 <= n )
						{
							url = url.Substring( 0, n );
						}
						
						if( resource_async )
						{
							// スレッドを使用しない場合、isDone が true になっていてもロードされておらず 1フレーム待つ必要がある。
							_resourcesRequest = Resources.LoadAsync<TextAsset>( url.Substring( 18 ) );
							if( _resourcesRequest == null )
							{
								_nullTextAsset = true;
							}
						}
						else
						{
							_resourcesTextAsset = Resources.Load<TextAsset>( url.Substring( 12 ) );
							if( null == _resourcesTextAsset )
							{
								_nullTextAsset = true;
							}
						}

						return null;
					}
					break;
				case 'v':
					if( url.StartsWith( "virtual://" ) )
					{
						_resourceType = ResourceType.VirtualScheme;
						// The handler is read here, at construction. Changing VirtualSchemeProcess
						// later does not affect tasks already queued.
						_virtualSchemeProcessTask = new VirtualSchemeProcessTask(
							_virtualSchemeProcess != null ? _virtualSchemeProcess : ResourceUtility.DefaultVirtualSchemeProcess,
							url,
							postData,
							headers );
						// When the task cannot be queued, the null task makes isDone true at once.
						// size is then 0, bytes null, text empty and error null.
						if( ThreadManager.AddThreadPoolTask( _virtualSchemeProcessTask ) == false )
						{
							// スレッドが起動できなかった
							_virtualSchemeProcessTask = null;
						}
						return null;
					}
					break;
			}

			_resourceType = ResourceType.WWW;

			if( isFilePath == false )
			{
				// Addresses that already carry a scheme, such as http and https, are returned as
				// they are, query included. Only file paths go through TrimURLParam.
				if( url.Contains( "://" ) )
				{
					// ://がある時 file:// を強制していない為、そのパスに対しては何もしない。
					return url;
				}
				else
				{
					// スキーマ不明なので、 file:// とする。
					url = "file://" + url;
				}
			}

			return IOUtility.TrimURLParam( url );
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~WWWResources()
		{
			Dispose( false );
		}

		/// <summary>
		/// 解放
		/// </summary>
		public void Dispose()
		{
			Dispose( true );
		}

		/// <summary>
		/// 解放
		/// </summary>
		virtual public void Dispose( bool disposeManagedResources )
		{
			// Every field is cleared (the WWW only by an explicit Dispose, not on the finalizer
			// thread), so afterwards isDone returns true and bytes, size and text come back empty or 0.
			if( disposeManagedResources && _www != null )
			{
				_www.Dispose();
				_www = null;
			}

			_resourcesRequest = null;
			_resourcesBytes = null;
			_resourcesTextAsset = null;
			_virtualSchemeProcessTask = null;
			_virtualSchemeProcessResultTextCache = null;
		}

		public override string ToString()
		{
			// For a virtual load that has not completed, this returns an empty string.
			return text;
		}

		/// <summary>
		/// リソースのバイナリデータの所得
		/// </summary>
		protected byte[] getResourcesBytes()
		{
			if( _resourcesBytes != null )
			{
				return _resourcesBytes;
			}

			TextAsset textAsset = getResourcesTextAsset();
			if( null == textAsset )
			{
				return null;
			}

			return _resourcesBytes = textAsset.bytes;
		}

		/// <summary>
		/// リソースのTextAssetの所得
		/// </summary>
		protected TextAsset getResourcesTextAsset()
		{
			if( null != _resourcesTextAsset )
			{
				return _resourcesTextAsset;
			}

			// A sticky missing-asset flag or a synchronous load with no request stops here.
			if( _nullTextAsset || _resourcesRequest == null )
			{
				return null;
			}

			// This is not cached while loading, so each call polls the request again until it is
			// done.
			if( _resourcesRequest.isDone == false )
			{
				return null;
			}

			_resourcesTextAsset = _resourcesRequest.asset as TextAsset;
			if( null == _resourcesTextAsset )
			{
				// For a background load, error reports a missing asset only after bytes, size or
				// text has been read once, because only this path sets the flag.
				_nullTextAsset = true;
				return null;
			}

			return _resourcesTextAsset;
		}

		/// <summary>
		/// 仮想スキーマ取得結果
		/// </summary>
		public class ResultVirtualSchemeProcess
		{
			private byte[] _bytes;
			private string _text;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="bytes">リソースデータ</param>
			/// <param name="text">テキスト(nullの場合、WWW.text プロパティは_bytesから生成された文字列を返します。)</param>
			public ResultVirtualSchemeProcess( byte[] bytes, string text = null )
			{
				_bytes = bytes;
				_text = text;
			}
			/// <summary>
			/// 取得結果のデータ
			/// </summary>
			public byte[] Bytes { get { return _bytes; } }

			/// <summary>
			/// 取得結果のテキスト
			/// </summary>
			public string Text { get { return _text; } }
		}

		/// <summary>
		/// 仮想スキーマ処理タスク
		/// </summary>
		public class VirtualSchemeProcessTask : TaskManager.Task
		{
			/// <summary>
			/// 仮想スキーマ処理デリゲート
			/// </summary>
			public delegate ResultVirtualSchemeProcess ProcessDelegate( Uri uri, byte[] postData, Dictionary<string, string> headers );

			/// <summary>
			/// 簡易デリゲート
			/// </summary>
			public delegate ResultVirtualSchemeProcess ProcessSimpleDelegate( Uri uri );

			protected ProcessDelegate							_process;	/// <summary> 処理 </summary>
			protected string									_url;		/// <summary> URL    </summary>
			protected byte[]									_postData;	/// <summary> POSTデータ </summary>
			protected Dictionary<string, string>				_headers;	/// <summary> ヘッダ </summary>
			protected WWWResources.ResultVirtualSchemeProcess	_result;	/// <summary> 取得結果 </summary>

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="process">処理</param>
			/// <param name="url">取得先</param>
			/// <param name="postData">POSTデータ</param>
			/// <param name="headers">ヘッダ</param>
			public VirtualSchemeProcessTask( ProcessDelegate process, string url, byte[] postData, Dictionary<string, string> headers )
			: base( null )
			{
				_process = process;
				_url = url;
				_postData = postData;
				_headers = headers;
			}

			/// <summary>
			/// 取得結果
			/// </summary>
			public ResultVirtualSchemeProcess Result
			{
				get { return _result; }
			}

			/// <summary>
			/// 処理
			/// </summary>
			/// <returns>処理を継続する場合は true 、終了する場合は false</returns>
			public override bool Process()
			{
				if( _process != null )
				{
					// If no handler is set, _result stays null, and the owning WWWResources then
					// sees no bytes and empty text.
					_result = _process( new Uri( _url ), _postData, _headers );
				}
				return true;
			}
		}
	}
}

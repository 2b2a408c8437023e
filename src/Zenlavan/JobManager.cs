/*
 * Runs work off the calling thread by wrapping each job (file I/O, MD5 hashing, pack encryption,
 * JSON mapping, gzip, binary serialization, garbage collection) in a TaskManager.Task whose
 * Process fills result fields and a success flag. File tasks go to one lazily started IO
 * ThreadManager. Every other job goes through AddProcessThreadTask to the least busy of two
 * process ThreadManagers, which are started on demand. Each AddCreate method returns the queued
 * task so the caller can read its results later, or null when the manager refuses it. Separately,
 * worker threads can hand callbacks to a main-thread TaskManager that Update drains, which needs
 * SetupMainThreadId to have run on the main thread.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using LitJson;

namespace Zenlavan
{

#region JobManager

public class JobManager : Singleton<JobManager>, ISingleton
{
	/// <summary>
	/// Names the fixed slots at the start of _threadManagers; Max is not a thread but the count of
	/// fixed slots, so process threads occupy the indices from Max onward.
	/// </summary>
	enum ThreadType
	{
		IO,
		GC,

		Max,
	}
	
	/// <summary>
	/// Number of slots after the fixed ones that getProcessThreadManager may fill and balance work
	/// across.
	/// </summary>
	const int PROCESS_THREAD_COUNT = 2;
	
	/// <summary>
	/// Managed thread id recorded by SetupMainThreadId; it stays 0 until then.
	/// </summary>
	protected int _mainThreadId = 0;
	
	/// <summary>
	/// Sized Max + PROCESS_THREAD_COUNT, i.e. 2 + 2 = 4: index 0 for IO, 1 for GC, 2 and 3 for
	/// process threads. Slots start null and are filled lazily, and the array itself is the lock
	/// for every access.
	/// </summary>
	ThreadManager[]		_threadManagers = new ThreadManager[(int)ThreadType.Max + PROCESS_THREAD_COUNT];
	
	/// <summary>
	/// Holds work that must run on the main thread; Update drains it.
	/// </summary>
	protected TaskManager _mainThreadTaskManager = new TaskManager();
	
	#region MainTask
	
	/// <summary>
	/// Logs and returns false when called on the main thread, since only Update on that thread
	/// processes _mainThreadTaskManager; otherwise it returns what WaitTaskCallback reports.
	/// </summary>
	public bool WaitMainThreadTaskCallback(Action<TaskManager.Task> callback)
	{
		if(	System.Threading.Thread.CurrentThread.ManagedThreadId == _mainThreadId ){
			AppDebug.DebugLog.PrintErrorZenlavan( "Please do not called from the main thread." );
			return false;
		}
		return _mainThreadTaskManager.WaitTaskCallback( callback );
	}
	
	/// <summary>
	/// Must run on the main thread before WaitMainThreadTaskCallback is used, otherwise that guard
	/// compares against 0.
	/// </summary>
	public void SetupMainThreadId(){
		_mainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
	}
	
	/// <summary>
	/// Processes queued main-thread tasks after the base singleton update, so callbacks handed over
	/// by worker threads execute here.
	/// </summary>
	public override void Update()
	{
		base.Update();
		_mainThreadTaskManager.TaskProcess();
	}

	#endregion
	
	#region DataTask
	
	/// <summary>
	/// Common state for tasks over a byte range. _offset and _size select the range, and _succeeded
	/// starts false, so an early return in any Process reports failure.
	/// </summary>
	public class DataTaskBase : TaskManager.Task
	{
		protected int		_offset;
		protected int		_size;
		protected byte[]	_bytes;
		
		protected bool		_succeeded;
		
		public DataTaskBase( int offset, int size, byte[] bytes, Action<TaskManager.Task> callback ) : base(callback)
		{
			_offset = offset;
			_size   = size;
			_bytes  = bytes;
			
			_succeeded = false;
		}
		
		public byte[] Bytes {
			get { return _bytes; }
		}

		public bool IsSucceeded {
			get { return _succeeded; }
		}
	}
	
	/// <summary>
	/// Hashes bytes[offset..offset+count) with CommonUtility.MakeMD5Bytes and returns the digest as
	/// lowercase hex, with the raw digest in md5Bytes. It returns null with md5Bytes null when
	/// bytes is null, and null with md5Bytes set when onlyBytes is true.
	/// </summary>
	string makeMD5TextFromBytes( out byte[] md5Bytes, byte[] bytes, int offset=0, int count=0, bool onlyBytes=false )
	{
		md5Bytes = null;
		
		if( null == bytes ){
			return null;
		}
		
		// A count of 0 means the rest of the buffer: for a 100-byte array and offset 16, count
		// becomes 84.
		if( 0 == count ){
			count = bytes.Length - offset;
		}
		
		md5Bytes = CommonUtility.MakeMD5Bytes( bytes, offset, count );
		if( onlyBytes ){
			return null;
		}
		
		// Each byte becomes two lowercase hex digits, e.g. 0x0A gives "0a".
		System.Text.StringBuilder sb = new System.Text.StringBuilder( 70 );
		{
			foreach( byte b in md5Bytes ){
				sb.Append( b.ToString("x2") );
			}
		}
	
		return sb.ToString();
	}
	
	#endregion
	
	#region FileTask
	public class FileTaskBase : DataTaskBase
	{
		/// <summary>
		/// Handle the task works on; every file task returns without touching it when it is null,
		/// leaving IsSucceeded false.
		/// </summary>
		protected FileHandle _fileHandle;
		
		public FileTaskBase( FileHandle fileHandle, int offset, int size, byte[] bytes, Action<TaskManager.Task> callback ) : base( offset, size, bytes, callback )
		{
			_fileHandle = fileHandle;
		}
	}

	public class FileTaskOpen : FileTaskBase
	{
		/// <summary>
		/// Mode passed to FileHandle.Open; the task succeeds only if Open returns true.
		/// </summary>
		protected FileHandle.Access _access;

		public FileTaskOpen( FileHandle fileHandle, FileHandle.Access access, Action<TaskManager.Task> callback=null ) : base( fileHandle, 0, 0, null, callback )
		{
			_access = access;
		}
		
		public override bool Process ()
		{
			if( null == _fileHandle ){
				return true;
			}
			
			_succeeded = _fileHandle.Open( _access );
			return true;
		}
	}
	
	public class FileTaskClose : FileTaskBase
	{
		public FileTaskClose( FileHandle fileHandle, Action<TaskManager.Task> callback=null ) : base( fileHandle, 0, 0, null, callback )
		{
		}
		
		public override bool Process ()
		{
			if( null == _fileHandle ){
				return true;
			}
			
			// Close reports nothing, so reaching this line counts as success.
			_fileHandle.Close();
			_succeeded = true;
			return true;
		}
	}
	
	public class FileTaskCloseRemove : FileTaskBase
	{
		public FileTaskCloseRemove( FileHandle fileHandle, Action<TaskManager.Task> callback=null ) : base( fileHandle, 0, 0, null, callback )
		{
		}
		
		public override bool Process ()
		{
			if( null == _fileHandle ){
				return true;
			}
			
			// Unlike FileTaskClose, success is whatever CloseRemove reports.
			_succeeded = _fileHandle.CloseRemove();
			return true;
		}
	}
	
	public class FileTaskRead : FileTaskBase
	{
		/// <summary>
		/// Used only to reach makeMD5TextFromBytes on the owning manager.
		/// </summary>
		protected JobManager _jobManager;
		
		/// <summary>
		/// Byte count ReadEx reports as actually read, which bounds the hashed range.
		/// </summary>
		protected int		_readSize = 0;
		
		protected bool		_makeMD5 = false;
		protected byte[]	_md5Bytes = null;
		protected string	_md5 = null;
		protected int		_md5Offset = 0;
		protected int		_md5Size   = 0;
		/// <summary>
		/// When true, only MD5Bytes is filled and MD5 stays null.
		/// </summary>
		protected bool		_md5OnlyBytes = false;

		public FileTaskRead( JobManager jobManager, FileHandle fileHandle, int size=0, bool makeMD5=false, int md5Offset=0, int md5Size=0, bool md5OnlyBytes=false, 
			byte[] buffer=null, Action<TaskManager.Task> callback=null ) : base( fileHandle, 0, size, buffer, callback )
		{
			_jobManager = jobManager;
			
			_makeMD5       = makeMD5;
			_md5Offset     = md5Offset;
			_md5Size       = md5Size;
			_md5OnlyBytes  = md5OnlyBytes;
		}
		
		public byte[] MD5Bytes{
			get{ return _md5Bytes;}
		}
		
		public string MD5 {
			get{ return _md5; }
		}
		
		public int ReadSize {
			get{ return _readSize; }
		}

		public override bool Process ()
		{
			if( null == _fileHandle ){
				return true;
			}
			
			// The buffer passed in (possibly null) is replaced by whatever ReadEx returns, and a
			// null result is the only failure signal.
			_bytes = _fileHandle.ReadEx( out _readSize, _size, _bytes );
			
			_succeeded = ( null != _bytes );

			if( _makeMD5 && true == _succeeded ){
				// An _md5Size of 0 hashes from _md5Offset up to the bytes read: reading 1024 bytes
				// with offset 8 hashes 1016 bytes.
				int size = ( _md5Size != 0 ) ? _md5Size : _readSize - _md5Offset; 
				_md5 = _jobManager.makeMD5TextFromBytes( out _md5Bytes, _bytes, _md5Offset, size, _md5OnlyBytes );
			}
			
			return true;
		}
	}
	
	public class FileTaskWrite : FileTaskBase
	{
		public FileTaskWrite( FileHandle fileHandle, byte[] data, int offset=0, int size=0, Action<TaskManager.Task> callback=null ) : 
			base( fileHandle, offset, size, data, callback )
		{
		}
		
		public override bool Process ()
		{
			// Without a handle or data nothing is written and the task reports failure.
			if( null == _fileHandle || null == _bytes ){
				return true;
			}

			int writeSize = _fileHandle.Write( _bytes, _offset, _size );
			
			// With _size 0, any non-negative written count is success; with an explicit size a
			// short write, e.g. 60 of 64 bytes, is failure.
			if( 0 == _size ){
				_succeeded = ( 0 <= writeSize );
			}else{
				_succeeded = ( _size == writeSize );
			}
			
			return true;
		}
	}
	
	#endregion

	/// <summary>
	/// Hashes an in-memory range; offset and size follow makeMD5TextFromBytes, so size 0 hashes to
	/// the end of the array. IsSucceeded is set true on every run, and with null data both results
	/// stay null.
	/// </summary>
	public class DataTaskMD5 : DataTaskBase
	{
		protected JobManager _jobManager;
		
		protected bool		_onlyBytes;
		protected byte[]	_md5Bytes;
		protected string	_md5;

		public DataTaskMD5( JobManager jobManager, byte[] data, int offset=0, int size=0, bool onlyBytes=false
			, Action<TaskManager.Task> callback=null) : base( offset, size, data, callback )
		{
			_jobManager = jobManager;
			
			_onlyBytes = onlyBytes;
		}
		
		public byte[] MD5Bytes {
			get{ return _md5Bytes;}
		}
		
		public string MD5 {
			get{ return _md5; }
		}
		
		public override bool Process ()
		{
			_md5 = _jobManager.makeMD5TextFromBytes( out _md5Bytes, _bytes, _offset, _size, _onlyBytes );
			_succeeded = true;
			return true;
		}
	}

	/// <summary>
	/// Hashes the first size bytes through PluginInterface.CalcMD5 rather than
	/// makeMD5TextFromBytes; offset is fixed at 0 and no raw digest is kept.
	/// </summary>
	public class DataTaskMD5Text : DataTaskBase
	{
		protected JobManager _jobManager;

		protected string _md5;

		public DataTaskMD5Text( JobManager jobManager, byte[] data, int size
			, Action<TaskManager.Task> callback=null) : base( 0, size, data, callback )
		{
			_jobManager = jobManager;
		}

		public string MD5 {
			get{ return _md5; }
		}
		
		public override bool Process ()
		{
			_md5 = PluginInterface.CalcMD5( _bytes, _size );
			_succeeded = true;
			return true;
		}
	}

	#region DataTaskFileMD5
	/// <summary>
	/// Hashes a whole stream: either a file opened read-only by name and closed afterwards, or the
	/// stream of a caller-owned FileHandle, which is left open. Any exception, such as a missing
	/// file, is logged and becomes IsSucceeded false instead of escaping Process.
	/// </summary>
	public class DataTaskFileMD5 : DataTaskBase
	{
		protected JobManager _jobManager;
		
		protected string	_md5;
		protected byte[]	_md5Bytes;
		
		protected string		_filename;
		protected FileHandle	_fileHandle;
		protected bool			_md5OnlyBytes;
		
		public DataTaskFileMD5( JobManager jobManager, string filename, bool md5OnlyBytes=false,
			Action<TaskManager.Task> callback=null ) : base( 0, 0, null, callback )
		{
			_jobManager  = jobManager;
			_filename    = filename;
			_fileHandle  = null;
			_md5OnlyBytes = md5OnlyBytes;
		}
		
		public DataTaskFileMD5( JobManager jobManager, FileHandle fileHandle, bool md5OnlyBytes=false,
			Action<TaskManager.Task> callback=null ) : base( 0, 0, null, callback )
		{
			_jobManager  = jobManager;
			_filename    = null;
			_fileHandle  = fileHandle;
			_md5OnlyBytes = md5OnlyBytes;
		}
		
		public string MD5 {
			get{ return _md5; }
		}
				
		public byte[] MD5Bytes {
			get{ return _md5Bytes; }
		}
		
		public override bool Process ()
		{
			try{
				if( null != _fileHandle ){
					_md5Bytes = CommonUtility.MakeMD5Bytes( _fileHandle.Stream );
				}else{				
					using( FileStream file = File.Open( _filename, FileMode.Open, FileAccess.Read ) ){
						_md5Bytes = CommonUtility.MakeMD5Bytes( file );
					}
				}
				
				// Same formatting as makeMD5TextFromBytes: two lowercase hex digits per byte.
				if( false == _md5OnlyBytes ){
					System.Text.StringBuilder sb = new System.Text.StringBuilder( 70 );
					{
						foreach( byte b in _md5Bytes ){
							sb.Append( b.ToString("x2") );
						}
					}
					_md5 = sb.ToString();
				}
				
				_succeeded = true;
			
			}catch( Exception e ){
				AppDebug.DebugLog.PrintErrorZenlavan( "DataTaskFileMD5:{0}", e.ToString() );
				_succeeded = false;
			}
			
			return true;
		}
	}
	#endregion

	#region DataTaskCrypt
	
	/// <summary>
	/// Runs PackUtility.CryptDataFromKey over a range of the given buffer with the key, CryptEx
	/// switch and version; its return value becomes IsSucceeded.
	/// </summary>
	public class DataTaskPackCrypt : DataTaskBase
	{
		protected bool	_encrypt;
		protected string _key;
		protected bool	_enableCryptEx;
		protected PackUtility.Version	_version;
		
		protected PackUtility.Version version;
		
		public DataTaskPackCrypt( bool encrypt, byte[] data, string key, int offset=0, int size=0, bool enableCryptEx=true, PackUtility.Version version=default(PackUtility.Version),
			Action<TaskManager.Task> callback=null ) : base( offset, size, data, callback )
		{
			_encrypt       = encrypt;
			_key           = key;
			_enableCryptEx = enableCryptEx;
			
			_version = version;
		}
		
		public bool Encrypt{
			get{ return _encrypt; }
		}
		
		public string Key{
			get{ return _key; }
		}
		
		public bool EnableCryptEx{
			get{ return _enableCryptEx; }
		}
		
		public PackUtility.Version Version{
			get{ return _version; }
		}
		
		public override bool Process ()
		{	
			// A size of 0 means everything after the offset, e.g. offset 4 in a 36-byte array
			// covers 32 bytes.
			_succeeded = PackUtility.CryptDataFromKey( _encrypt, _bytes, _offset, (0==_size ? _bytes.Length - _offset : _size), _key, _enableCryptEx, _version );
			
			return true;
		}
	}

	/// <summary>
	/// Same range and success rules as DataTaskPackCrypt, but calls CryptBlockDataFromKey and takes
	/// no CryptEx switch.
	/// </summary>
	public class DataTaskPackBlockCrypt : DataTaskBase
	{
		protected bool	_encrypt;
		protected string _key;
		protected PackUtility.Version	_version;
		
		protected PackUtility.Version version;

		public DataTaskPackBlockCrypt( bool encrypt, byte[] data, string key, int offset=0, int size=0, 
			PackUtility.Version version=default(PackUtility.Version), Action<TaskManager.Task> callback=null ) : base( offset, size, data, callback )
		{
			_encrypt = encrypt;
			_key     = key;
			
			_version = version;
		}
		
		public bool Encrypt{
			get{ return _encrypt; }
		}
		
		public string Key{
			get{ return _key; }
		}
		
		public PackUtility.Version Version{
			get{ return _version; }
		}
		
		public override bool Process ()
		{
			_succeeded = PackUtility.CryptBlockDataFromKey( _encrypt, _bytes, _offset, (0==_size ? _bytes.Length - _offset : _size), _key, _version );
			
			return true;
		}
	}

#endregion
	
	/// <summary>
	/// Maps JSON text to an instance of _type with LitJson; the result is read through Object after
	/// the task has run.
	/// </summary>
	public class TaskJsonToObject : TaskManager.Task
	{
		protected Type		_type;
		protected string	_jsonText = null;
		protected object	_object = null;

		public TaskJsonToObject( Type type, string jsonText, Action<TaskManager.Task> callback=null ) 
		: base( callback )
		{
			_type     = type;
			_jsonText = jsonText;
		}
		
		public Type Type {
			get{ return _type; }
		}
		
		public string JsonText{
			get{ return _jsonText; }
		}
		
		public object Object {
			get{ return _object; }
		}
		
		public override bool Process ()
		{
			_object = JsonMapper.ToObject( JsonText, _type );
			
			return true;
		}
	}

	/// <summary>
	/// Turns the given object into JSON text with LitJson's JsonMapper.ToJson.
	/// </summary>
	public class TaskObjectToJson : TaskManager.Task
	{
		protected string	_jsonText = null;
		protected object	_object = null;

		public TaskObjectToJson( object obj, Action<TaskManager.Task> callback=null ) 
		: base( callback )
		{
			_object   = obj;
		}
		
		public string JsonText{
			get{ return _jsonText; }
		}
		
		public object Object {
			get{ return _object; }
		}
		
		public override bool Process ()
		{
			_jsonText = JsonMapper.ToJson( _object );
			
			return true;
		}
	}
	
	/// <summary>
	/// Passes the input buffer, its size, the expected output size and the nowrap flag unchanged to
	/// PluginInterface.GZInflate; OutData holds whatever it returns.
	/// </summary>
	public class TaskGZInflate : TaskManager.Task
	{
		protected byte[] _outData;
		protected int _outDataSize;
		protected byte[] _inData;
		protected int _inDataSize;
		protected bool _nowrap;

		public TaskGZInflate( int outDataSize, byte[] inData, int inDataSize, bool nowrap, Action<TaskManager.Task> callback=null )
		: base( callback )
		{
			this._outDataSize = outDataSize;
			this._inData = inData;
			this._inDataSize = inDataSize;
			this._nowrap = nowrap;
		}
		public byte[] OutData{
			get{ return _outData; }
		}

		public int OutDataSize{
			get{ return _outDataSize; }
		}

		public byte[] InData{
			get{ return _inData; }
		}

		public int InDataSize{
			get{ return _inDataSize; }
		}

		public bool Nowrap{
			get{ return _nowrap; }
		}
		
		public override bool Process ()
		{
			_outData = PluginInterface.GZInflate( _outDataSize, _inData, _inDataSize, _nowrap );
			return true;
		}
	}
	
	/// <summary>
	/// Same shape as TaskGZInflate, passing the compression level to PluginInterface.GZDeflate.
	/// </summary>
	public class TaskGZDeflate : TaskManager.Task
	{
		protected byte[] _outData;
		protected int _outDataSize;
		protected byte[] _inData;
		protected int _inDataSize;
		protected int _level;

		public TaskGZDeflate( int outDataSize, byte[] inData, int inDataSize, int level, Action<TaskManager.Task> callback=null )
		: base( callback )
		{
			this._outDataSize = outDataSize;
			this._inData = inData;
			this._inDataSize = inDataSize;
			this._level = level;
		}
		
		public byte[] OutData{
			get{ return _outData; }
		}

		public int OutDataSize{
			get{ return _outDataSize; }
		}

		public byte[] InData{
			get{ return _inData; }
		}

		public int InDataSize{
			get{ return _inDataSize; }
		}

		public int Level{
			get{ return _level; }
		}
		
		public override bool Process ()
		{
			_outData = PluginInterface.GZDeflate( _outDataSize, _inData, _inDataSize, _level );
			return true;
		}
	}
	
	#region Task:Object
	/// <summary>
	/// Serializes into a cached MemoryStream and copies the result out with ToArray before the
	/// using block disposes the cache wrapper; Bytes stays null when BinaryFormatterSerialize
	/// reports failure.
	/// </summary>
	public class TaskSerializeObject : TaskManager.Task
	{
		protected object _object;
		protected byte[] _bytes;
		
		public TaskSerializeObject( object obj, Action<TaskManager.Task> callback = null )
		:base(callback)
		{
			_object = obj;
		}
		
		public object Object {
			get { return _object; }
		}

		public byte[] Bytes {
			get { return _bytes; }
		}

		public override bool Process ()
		{
			using( CacheManager<MemoryStream>.AutoRelease relMS = CacheUtility.GetCache_MemoryStream() ){
				MemoryStream ms = relMS.Value;
				
				if( CommonUtility.BinaryFormatterSerialize( ms, _object ) ){
					_bytes = ms.ToArray();
				}
			}
			return true;
		}
	}
	
	/// <summary>
	/// Deserializes either from a caller-owned stream, which is not disposed here, or from a byte
	/// array wrapped in a temporary MemoryStream.
	/// </summary>
	public class TaskDeserializeObject : TaskManager.Task
	{
		protected object _object;
		
		protected byte[] _bytes;
		protected Stream _stream;
		
		public TaskDeserializeObject( byte[] bytes, Action<TaskManager.Task> callback = null )
		:base(callback)
		{
			_bytes = bytes;
		}
		
		public TaskDeserializeObject( Stream stream, Action<TaskManager.Task> callback = null )
		:base(callback)
		{
			_stream = stream;
		}
		
		public object Object {
			get { return _object; }
		}
		
		public byte[] Bytes {
			get { return _bytes; }
		}

		public override bool Process ()
		{
			// The stream constructor leaves _bytes null and the array constructor leaves _stream
			// null, so this check picks whichever input was given.
			if( null != _stream ){
				_object = CommonUtility.BinaryFormatterDeserialize( _stream );
			}else{
				using( MemoryStream ms = new MemoryStream( _bytes ) ){
					_object = CommonUtility.BinaryFormatterDeserialize( ms );
				}
			}
			return true;
		}
	}
	
	public class TaskGC : TaskManager.Task
	{
		protected bool _waitFinalizers;
		
		public TaskGC( bool waitFinalizers=true, Action<TaskManager.Task> callback = null )
		:base(callback)
		{
			_waitFinalizers = waitFinalizers;
		}
		
		public bool WaitFinalizers{
			get{ return _waitFinalizers; }
		}

		public override bool Process ()
		{
			// Locking on the type keeps two TaskGC tasks on different process threads from
			// collecting at once. With _waitFinalizers, the second Collect reclaims objects whose
			// finalizers have just run.
			lock( typeof(TaskGC) ){
				GC.Collect();
				
				if( _waitFinalizers ){
					GC.WaitForPendingFinalizers();
					GC.Collect();
				}
			}
			return true;
		}
	}
	#endregion
	
	/// <summary>
	/// Returns the manager for a fixed slot, creating and starting it on first use under the array
	/// lock so concurrent callers cannot start two threads for one slot.
	/// </summary>
	ThreadManager getThreadManager( ThreadType type )
	{
		lock( _threadManagers ){
			ThreadManager tm = _threadManagers[(int)type];
			if( null != tm ){
				return tm;
			}

			_threadManagers[(int)type] = (tm = new ThreadManager());
			
			tm.StartThread();
			
			return tm;
		}
	}
	
	/// <summary>
	/// Returns an idle process manager at once. Otherwise it remembers the least loaded one and the
	/// first empty slot, and starts a new thread there if a slot is free.
	/// </summary>
	ThreadManager getProcessThreadManager()
	{
		lock( _threadManagers ){
			ThreadManager mt = null;
			int minTaskCount = -1;
			int createPos    = -1;
			for( int i=0; i < PROCESS_THREAD_COUNT; ++ i ){
				ThreadManager tm = _threadManagers[(int)ThreadType.Max+i];
				if( null != tm ){
					int taskCount = tm.GetTaskCount();
					if( 0 == taskCount ){
						return tm;
					}
					
					if( taskCount < minTaskCount || 0 > minTaskCount ){
						mt = tm;
						minTaskCount = taskCount;
					}
				}else{
					if( 0 > createPos ){
						createPos = i;
					}
				}
			}
			
			// A new thread starts when none exists yet, or when a slot is free and every existing
			// thread has queued work; minTaskCount is above 0 here because idle managers returned
			// earlier. Example: slot 2 holds 3 tasks and slot 3 is null, so createPos is 1 and a
			// manager starts at index 3. With both slots holding 3 and 1 tasks, the one with 1 is
			// returned.
			if( 0 > minTaskCount || ( 0 <= createPos && 0 < minTaskCount ) ){
				ThreadManager tm = new ThreadManager();
				_threadManagers[(int)ThreadType.Max+createPos] = tm;
				
				tm.StartThread();
				
				return tm;
			}

			return mt;
		}
	}

	/// <summary>
	/// Returns whatever the chosen manager's AddTask reports; every non-file AddCreate method below
	/// goes through here.
	/// </summary>
	public bool AddProcessThreadTask( TaskManager.Task task )
	{
		return getProcessThreadManager().AddTask( task );
	}
	
	/// <summary>
	/// Ends every started manager, fixed and process, and clears its slot, so later requests start
	/// fresh threads.
	/// </summary>
	public void EndThread()
	{
		lock( _threadManagers ){
			int length = _threadManagers.Length;
			for( int i=0; i < length; ++ i ){
				ThreadManager tm = _threadManagers[i];
				if( null == tm ){
					continue;
				}
				
				tm.EndThread();
				
				_threadManagers[i] = null;
			}
		}
	}
	
	/// <summary>
	/// Every file task goes to the single IO manager; this returns the queued task for later
	/// inspection, or null when AddTask refuses it.
	/// </summary>
	public FileTaskOpen AddCreateFileTaskOpen( FileHandle fileHandle, FileHandle.Access access, Action<TaskManager.Task> callback=null )
	{
		FileTaskOpen task = new FileTaskOpen( fileHandle, access, callback );
		
		if( false == getThreadManager( ThreadType.IO ).AddTask( task ) ){

			return null;
		}

		return task;
	}

	public FileTaskClose AddCreateFileTaskClose( FileHandle fileHandle, Action<TaskManager.Task> callback=null )
	{
		FileTaskClose task = new FileTaskClose( fileHandle, callback );
		
		if( false == getThreadManager( ThreadType.IO ).AddTask( task ) ){
			return null;
		}

		return task;
	}

	public FileTaskCloseRemove AddCreateFileTaskCloseRemove( FileHandle fileHandle, Action<TaskManager.Task> callback=null )
	{
		FileTaskCloseRemove task = new FileTaskCloseRemove( fileHandle, callback );
		
		if( false == getThreadManager( ThreadType.IO ).AddTask( task ) ){
			return null;
		}

		return task;
	}
	
	/// <summary>
	/// Plain read with no MD5 and no caller buffer.
	/// </summary>
	public FileTaskRead AddCreateFileTaskRead( FileHandle fileHandle, int size=0, Action<TaskManager.Task> callback=null )
	{
		FileTaskRead task = new FileTaskRead( this, fileHandle, size, false, 0, 0, false, null, callback );
		
		if( false == getThreadManager( ThreadType.IO ).AddTask( task ) ){
			return null;
		}

		return task;
	}
	
	/// <summary>
	/// Read that can also hash part of the data; FileTaskRead shows how md5Offset and md5Size
	/// select the range.
	/// </summary>
	public FileTaskRead AddCreateFileTaskReadEx( FileHandle fileHandle, int size=0, bool makeMD5=false, int md5Offset=0, int md5Size=0, bool md5OnlyBytes=false, 
		byte[] buffer=null, Action<TaskManager.Task> callback=null )
	{
		FileTaskRead task = new FileTaskRead( this, fileHandle, size, makeMD5, md5Offset, md5Size, md5OnlyBytes, buffer, callback );
		
		if( false == getThreadManager( ThreadType.IO ).AddTask( task ) ){
			return null;
		}

		return task;
	}
	
	public FileTaskWrite AddCreateFileTaskWrite( FileHandle fileHandle, byte[] data, int offset=0, int size=0, Action<TaskManager.Task> callback=null )
	{
		FileTaskWrite task = new FileTaskWrite( fileHandle, data, offset, size, callback );
		
		if( false == getThreadManager( ThreadType.IO ).AddTask( task ) ){
			return null;
		}

		return task;
	}

	/// <summary>
	/// From here on each task is queued on a process thread via AddProcessThreadTask, and null is
	/// returned when it is refused.
	/// </summary>
	public DataTaskMD5 AddCreateDataTaskMD5( byte[] data, int offset=0, int size=0, bool onlyBytes=false, Action<TaskManager.Task> callback=null )
	{
		DataTaskMD5 task = new DataTaskMD5( this, data, offset, size, onlyBytes, callback );
		
		if( false == AddProcessThreadTask( task ) ){
			return null;
		}

		return task;
	}
	
	public DataTaskMD5Text AddCreateDataTaskMD5Text( byte[] data, int size, Action<TaskManager.Task> callback=null )
	{
		DataTaskMD5Text task = new DataTaskMD5Text( this, data, size, callback );
		
		if( false == AddProcessThreadTask( task ) ){
			return null;
		}

		return task;
	}
	
	public DataTaskFileMD5 AddCreateDataTaskFileMD5( string filename, bool md5OnlyBytes=false, Action<TaskManager.Task> callback=null )
	{
		DataTaskFileMD5 task = new DataTaskFileMD5( this, filename, md5OnlyBytes, callback );
		
		if( false == AddProcessThreadTask( task ) ){
			return null;
		}

		return task;
	}
	
	/// <summary>
	/// Overload hashing the stream of an open FileHandle, which stays owned by the caller.
	/// </summary>
	public DataTaskFileMD5 AddCreateDataTaskFileMD5( FileHandle fileHandle, bool md5OnlyBytes=false, Action<TaskManager.Task> callback=null )
	{
		DataTaskFileMD5 task = new DataTaskFileMD5( this, fileHandle, md5OnlyBytes, callback );
		
		if( false == AddProcessThreadTask( task ) ){
			return null;
		}

		return task;
	}
	
	public DataTaskPackCrypt AddCreateDataTaskPackCrypt( bool encrypt, byte[] data, string key, int offset=0, int size=0, bool enableCryptEx=true, 
		PackUtility.Version version=default(PackUtility.Version), Action<TaskManager.Task> callback=null )
	{
		DataTaskPackCrypt task = new DataTaskPackCrypt( encrypt, data, key, offset, size, enableCryptEx, version, callback );
		
		if( false == AddProcessThreadTask( task ) ){
			return null;
		}

		return task;
	}
	
	public DataTaskPackBlockCrypt AddCreateDataTaskPackBlockCrypt( bool encrypt, byte[] data, string key, int offset=0, int size=0,
		PackUtility.Version version=default(PackUtility.Version), Action<TaskManager.Task> callback=null )
	{
		DataTaskPackBlockCrypt task = new DataTaskPackBlockCrypt( encrypt, data, key, offset, size, version, callback );
		
		if( false == AddProcessThreadTask( task ) ){
			return null;
		}

		return task;
	}
	
	public TaskJsonToObject AddCreateTaskJsonToObject( Type type, string jsonText, Action<TaskManager.Task> callback=null )
	{
		TaskJsonToObject task = new TaskJsonToObject( type, jsonText, callback );

		if( false == AddProcessThreadTask( task ) ){

			return null;
		}

		return task;		
	}
	
	public TaskObjectToJson AddCreateTaskObjectToJson( object obj, Action<TaskManager.Task> callback=null )
	{
		TaskObjectToJson task = new TaskObjectToJson( obj, callback );

		if( false == AddProcessThreadTask( task ) ){
			return null;
		}

		return task;		
	}
	
	public TaskGZInflate AddCreateTaskGZInflate( int outDataSize, byte[] inData, int inDataSize, bool nowrap, Action<TaskManager.Task> callback=null )
	{
		TaskGZInflate task = new TaskGZInflate( outDataSize, inData, inDataSize, nowrap, callback );

		if( false == AddProcessThreadTask( task ) ){
			return null;
		}
		return task;		
	}

	public TaskGZDeflate AddCreateTaskGZDeflate( int outDataSize, byte[] inData, int inDataSize, int level, Action<TaskManager.Task> callback=null )
	{
		TaskGZDeflate task = new TaskGZDeflate( outDataSize, inData, inDataSize, level, callback );

		if( false == AddProcessThreadTask( task ) ){
			return null;
		}
		return task;		
	}
	
	#region Task:Object
	public TaskSerializeObject AddCreateTaskSerializeObject( object obj, Action<TaskManager.Task> callback = null )
	{
		TaskSerializeObject task = new TaskSerializeObject( obj, callback );
		
		if( false == AddProcessThreadTask( task ) ){
			return null;
		}

		return task;
	}

	public TaskDeserializeObject AddCreateTaskDeserializeObject( byte[] data, Action<TaskManager.Task> callback = null )
	{
		TaskDeserializeObject task = new TaskDeserializeObject( data, callback );
		
		if( false == AddProcessThreadTask( task ) ){
			return null;
		}

		return task;
	}

	public TaskDeserializeObject AddCreateTaskDeserializeObject( Stream stream, Action<TaskManager.Task> callback = null )
	{
		TaskDeserializeObject task = new TaskDeserializeObject( stream, callback );
		
		if( false == AddProcessThreadTask( task ) ){
			return null;
		}

		return task;
	}
	
	/// <summary>
	/// Runs the collection on a process thread rather than on the main or IO thread.
	/// </summary>
	public TaskGC AddCreateTaskGC( bool waitFinalizers=true, Action<TaskManager.Task> callback = null )
	{
		TaskGC task = new TaskGC( waitFinalizers, callback );
		
		if( false == AddProcessThreadTask( task ) ){
			return null;
		}

		return task;
	}
	#endregion
}
#endregion
}

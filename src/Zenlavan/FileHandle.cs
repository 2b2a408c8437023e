using System;
using System.Collections;
using System.IO;

namespace Zenlavan
{
	/// <summary>
	/// One file, read and written through a System.IO stream. A path with a scheme ("file://",
	/// "jar:file://", "resources://", "virtual://", ...) is fetched whole through WWWResources and
	/// then read from memory. The async members run their work as JobManager file tasks.
	/// </summary>
	public class FileHandle : IDisposable
	{
		/// <summary>
		/// Values match System.IO.FileAccess.
		/// </summary>
		public enum Access
		{
			ReadOnly	= 1,
			READ		= ReadOnly,
			WriteOnly	= 2,
			ReadWrite	= 3,
		}

		public class ResultReadAsyncEx
		{
			public byte[] Bytes { get; private set; }
			public string MD5 { get; private set; }
			public byte[] MD5Bytes { get; private set; }

			public ResultReadAsyncEx(byte[] bytes, string md5, byte[] md5Bytes)
			{
				Bytes = bytes;
				MD5 = md5;
				MD5Bytes = md5Bytes;
			}
		}

		string _path;
		WWWResources _www;
		Stream _stream;

		public FileHandle(string path)
		{
			_path = path;
			if (path.Contains("://"))
			{
				_www = new WWWResources(path);
			}
		}

		public bool IsWWWResources { get { return null != _www; } }

		/// <summary>
		/// A fetched file is done when its download is; a local file always is.
		/// </summary>
		public bool IsCompleted { get { return null == _www || _www.isDone; } }

		/// <summary>
		/// A fetched file counts as present until its download reports an error.
		/// </summary>
		public bool Exists
		{
			get { return null != _www ? (!_www.isDone || string.IsNullOrEmpty(_www.error)) : File.Exists(_path); }
		}

		public int FileSize
		{
			get
			{
				if (null != _stream) return (int)_stream.Length;
				if (null != _www) return _www.size;
				return File.Exists(_path) ? (int)new FileInfo(_path).Length : 0;
			}
		}

		public Stream Stream { get { return _stream; } }

		public Exception LastError { get; private set; }

		/// <summary>
		/// Opens the file. Write access creates a missing file unless create is false; a fetched
		/// file opens read-only once its download has finished.
		/// </summary>
		public bool Open(Access access, bool create = true)
		{
			Close();
			try
			{
				if (null != _www)
				{
					if (!_www.isDone || !string.IsNullOrEmpty(_www.error) || Access.ReadOnly != access)
					{
						return false;
					}
					_stream = new MemoryStream(_www.bytes ?? new byte[0], false);
					return true;
				}
				FileMode mode = (Access.ReadOnly == access || !create) ? FileMode.Open : FileMode.OpenOrCreate;
				_stream = new FileStream(_path, mode, (FileAccess)access, FileShare.ReadWrite);
				return true;
			}
			catch (Exception e)
			{
				LastError = e;
				return false;
			}
		}

		/// <summary>
		/// Creates (or empties) the file and opens it for reading and writing.
		/// </summary>
		public bool Create()
		{
			Close();
			try
			{
				_stream = new FileStream(_path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
				return true;
			}
			catch (Exception e)
			{
				LastError = e;
				return false;
			}
		}

		public void Close()
		{
			if (null != _stream)
			{
				_stream.Dispose();
				_stream = null;
			}
		}

		public bool CloseRemove()
		{
			Close();
			try
			{
				File.Delete(_path);
				return true;
			}
			catch (Exception e)
			{
				LastError = e;
				return false;
			}
		}

		/// <returns>The new position, or -1 on failure.</returns>
		public long Seek(long pos)
		{
			try
			{
				return _stream.Seek(pos, SeekOrigin.Begin);
			}
			catch (Exception e)
			{
				LastError = e;
				return -1;
			}
		}

		/// <summary>
		/// Reads size bytes (0: up to the end) from the current position, into buffer when it is
		/// large enough. Returns null on failure.
		/// </summary>
		public byte[] ReadEx(out int readSize, int size, byte[] buffer)
		{
			readSize = 0;
			try
			{
				int length = (0 != size) ? size : (int)(_stream.Length - _stream.Position);
				byte[] bytes = (null != buffer && buffer.Length >= length) ? buffer : new byte[length];
				int n;
				while (readSize < length && 0 < (n = _stream.Read(bytes, readSize, length - readSize)))
				{
					readSize += n;
				}
				return bytes;
			}
			catch (Exception e)
			{
				LastError = e;
				return null;
			}
		}

		/// <summary>
		/// Writes size bytes (0: the rest of data) from offset. Returns the count written, or -1.
		/// </summary>
		public int Write(byte[] data, int offset, int size)
		{
			try
			{
				int length = (0 != size) ? size : data.Length - offset;
				_stream.Write(data, offset, length);
				return length;
			}
			catch (Exception e)
			{
				LastError = e;
				return -1;
			}
		}

		/// <summary>
		/// Cuts the file off at the current position.
		/// </summary>
		public bool EndOfFile()
		{
			try
			{
				_stream.Flush();
				_stream.SetLength(_stream.Position);
				return true;
			}
			catch (Exception e)
			{
				LastError = e;
				return false;
			}
		}

		public JobManager.FileTaskRead BeginRead(int size, Action<TaskManager.Task> callback)
		{
			return Singleton<JobManager>.GetInstance().AddCreateFileTaskRead(this, size, callback);
		}

		/// <summary>Ends with true when the file opened.</summary>
		public EnhancedEnumerator OpenAsync(Access access)
		{
			return _OpenAsync(access).AsEnhanced();
		}

		IEnumerator _OpenAsync(Access access)
		{
			if (null != _www)
			{
				while (!_www.isDone)
				{
					yield return null;
				}
				yield return new EndEnumerator(Open(access));
				yield break;
			}
			var task = Singleton<JobManager>.GetInstance().AddCreateFileTaskOpen(this, access);
			while (null != task && !task.IsCompleted)
			{
				yield return null;
			}
			yield return new EndEnumerator(null != task && task.IsSucceeded);
		}

		public EnhancedEnumerator CloseAsync()
		{
			return waitTask(Singleton<JobManager>.GetInstance().AddCreateFileTaskClose(this), false).AsEnhanced();
		}

		public EnhancedEnumerator CloseRemoveAsync()
		{
			return waitTask(Singleton<JobManager>.GetInstance().AddCreateFileTaskCloseRemove(this), false).AsEnhanced();
		}

		/// <summary>Ends with true when every byte was written.</summary>
		public EnhancedEnumerator WriteAsync(byte[] data, int offset, int size)
		{
			return waitTask(Singleton<JobManager>.GetInstance().AddCreateFileTaskWrite(this, data, offset, size), false).AsEnhanced();
		}

		/// <summary>Ends with the bytes from the current position to the end, or null.</summary>
		public EnhancedEnumerator ReadAsync()
		{
			return waitTask(Singleton<JobManager>.GetInstance().AddCreateFileTaskRead(this, 0), true).AsEnhanced();
		}

		/// <summary>Ends with a ResultReadAsyncEx (bytes and their MD5), or null.</summary>
		public EnhancedEnumerator ReadAsyncEx(int size, bool makeMD5, int md5Offset, int md5Size, bool md5OnlyBytes, byte[] buffer)
		{
			return _ReadAsyncEx(Singleton<JobManager>.GetInstance().AddCreateFileTaskReadEx(this, size, makeMD5, md5Offset, md5Size, md5OnlyBytes, buffer)).AsEnhanced();
		}

		IEnumerator _ReadAsyncEx(JobManager.FileTaskRead task)
		{
			while (null != task && !task.IsCompleted)
			{
				yield return null;
			}
			yield return new EndEnumerator((null != task && task.IsSucceeded) ? new ResultReadAsyncEx(task.Bytes, task.MD5, task.MD5Bytes) : null);
		}

		/// <summary>
		/// Waits for a file task; ends with its bytes (returnBytes) or whether it succeeded.
		/// </summary>
		static IEnumerator waitTask(JobManager.DataTaskBase task, bool returnBytes)
		{
			while (null != task && !task.IsCompleted)
			{
				yield return null;
			}
			bool succeeded = null != task && task.IsSucceeded;
			yield return new EndEnumerator(returnBytes ? (succeeded ? task.Bytes : null) : (object)succeeded);
		}

		public void Dispose()
		{
			Close();
			if (null != _www)
			{
				_www.Dispose();
			}
		}
	}
}

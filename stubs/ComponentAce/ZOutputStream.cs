// Stand-in for ComponentAce zlib (ZOutputStream, ZBuffers): zlib/raw-deflate streams written to an output stream, over System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace ComponentAce.Compression.Libs.zlib
{
	/// <summary>
	/// Work buffers that a ZOutputStream borrows; pooled by the caller.
	/// </summary>
	public class ZBuffers
	{
		internal byte[] Work = new byte[16384];
	}

	/// <summary>
	/// ZOutputStream(buffers, out, nowrap) inflates what is written (raw deflate when nowrap, else
	/// zlib) into out at each Write; ZOutputStream(buffers, out, level) deflates to zlib format,
	/// completed by finish(). The output stream stays open.
	/// </summary>
	public class ZOutputStream : Stream
	{
		readonly ZBuffers _buffers;
		readonly Stream _out;
		readonly bool _nowrap;
		readonly MemoryStream _input;	// inflate: all compressed bytes written so far
		long _inflated;					// inflate: bytes already handed to _out
		Stream _deflater;

		public ZOutputStream(ZBuffers buffers, Stream output, bool nowrap)
		{
			_buffers = buffers ?? new ZBuffers();
			_out = output;
			_nowrap = nowrap;
			_input = new MemoryStream();
		}

		public ZOutputStream(ZBuffers buffers, Stream output, int level)
		{
			_buffers = buffers ?? new ZBuffers();
			_out = output;
			_deflater = new ZLibStream(output, toLevel(level), true);
		}

		static CompressionLevel toLevel(int level)
		{
			if (0 == level) return CompressionLevel.NoCompression;
			if (level < 0 || 6 == level) return CompressionLevel.Optimal;
			return level < 6 ? CompressionLevel.Fastest : CompressionLevel.SmallestSize;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (null == _input)
			{
				_deflater.Write(buffer, offset, count);
				return;
			}
			_input.Write(buffer, offset, count);
			// The stream is inflated from its start again and only the new output is passed on,
			// so data may arrive in any number of writes. Bad data throws InvalidDataException.
			_input.Position = 0;
			using (Stream inflater = _nowrap ? (Stream)new DeflateStream(_input, CompressionMode.Decompress, true) : new ZLibStream(_input, CompressionMode.Decompress, true))
			{
				byte[] work = _buffers.Work;
				long total = 0;
				int read;
				while (0 < (read = inflater.Read(work, 0, work.Length)))
				{
					int skip = (int)System.Math.Max(0, System.Math.Min(read, _inflated - total));
					total += read;
					if (read > skip) _out.Write(work, skip, read - skip);
				}
				_inflated = System.Math.Max(_inflated, total);
			}
			_input.Position = _input.Length;
		}

		/// <summary>
		/// Ends the deflate stream, writing the last block and the trailer to the output.
		/// </summary>
		public void finish()
		{
			if (null != _deflater)
			{
				_deflater.Dispose();
				_deflater = null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				finish();
			}
			base.Dispose(disposing);
		}

		public override void Flush()
		{
			if (null != _deflater) _deflater.Flush();
			_out.Flush();
		}

		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return true; } }
		public override long Length { get { throw new System.NotSupportedException(); } }
		public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
		public override int Read(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }
		public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
		public override void SetLength(long value) { throw new System.NotSupportedException(); }
	}
}

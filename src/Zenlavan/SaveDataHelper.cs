using System.Collections;
using System.IO;

namespace Zenlavan
{
	/// <summary>
	/// Save files under the documents folder: version, extra data and data, checked by MD5 and
	/// XOR-encrypted with the caller's key.
	/// </summary>
	public static class SaveDataHelper
	{
		public class DataContainer
		{
			public string version;
			public byte[] data;
			public byte[] exData;
		}

		/// <summary>
		/// Ends with true when the file was written, false otherwise.
		/// </summary>
		public static EnhancedEnumerator DataSave(string filename, string version, uint cryptKey, byte[] data, byte[] exData = null)
		{
			return _DataSave(filename, version, cryptKey, data, exData).AsEnhanced();
		}

		static IEnumerator _DataSave(string filename, string version, uint cryptKey, byte[] data, byte[] exData)
		{
			bool result = false;
			try
			{
				byte[] payload;
				// The layout is the version string, then exData, then data. Each array is written
				// as an int length followed by its bytes, and DataLoad reads them back in the same
				// order.
				using (var ms = new MemoryStream())
				using (var writer = new BinaryWriter(ms))
				{
					writer.Write(version ?? string.Empty);
					writeBytes(writer, exData);
					writeBytes(writer, data);
					writer.Flush();
					payload = ms.ToArray();
				}
				// The MD5 covers the plain payload before the XOR, so loading must decrypt before
				// it compares.
				byte[] md5 = CommonUtility.MakeMD5Bytes(payload, 0, 0);
				PackUtility.CryptXOR(payload, 0, payload.Length, cryptKey);

				string path = FileManager.GetPathFromDataPath(FileManager.DataPath.Documents, filename);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				// The file holds the 16-byte MD5, then the encrypted payload. FileMode.Create
				// truncates any earlier file.
				using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
				{
					stream.Write(md5, 0, md5.Length);
					stream.Write(payload, 0, payload.Length);
				}
				result = true;
			}
			catch (System.Exception e)
			{
				// Any exception ends the save with false instead of propagating.
				AppDebug.DebugLog.PrintWarningZenlavan("DataSave {0}: {1}", filename, e.Message);
			}
			yield return new EndEnumerator(result);
		}

		/// <summary>
		/// Ends with the DataContainer, or null when the file is missing, larger than maxSize,
		/// or does not decrypt with cryptKey.
		/// </summary>
		public static EnhancedEnumerator DataLoad(string filename, uint cryptKey, int maxSize)
		{
			return _DataLoad(filename, cryptKey, maxSize).AsEnhanced();
		}

		static IEnumerator _DataLoad(string filename, uint cryptKey, int maxSize)
		{
			DataContainer container = null;
			try
			{
				string path = FileManager.GetPathFromDataPath(FileManager.DataPath.Documents, filename);
				var info = new FileInfo(path);
				// A file under 16 bytes can't hold the MD5. maxSize counts the whole file, those
				// 16 bytes included.
				if (info.Exists && 16 <= info.Length && info.Length <= maxSize)
				{
					byte[] bytes = File.ReadAllBytes(path);
					byte[] payload = new byte[bytes.Length - 16];
					System.Array.Copy(bytes, 16, payload, 0, payload.Length);
					PackUtility.CryptXOR(payload, 0, payload.Length, cryptKey);
					// A wrong key gives a different plaintext, so the MD5 does not match and the
					// load ends with null.
					if (0 == CommonUtility.BytesCompare(bytes, 0, CommonUtility.MakeMD5Bytes(payload, 0, 0), 0, 16))
					{
						using (var reader = new BinaryReader(new MemoryStream(payload)))
						{
							container = new DataContainer();
							container.version = reader.ReadString();
							container.exData = readBytes(reader);
							container.data = readBytes(reader);
						}
					}
				}
			}
			catch (System.Exception e)
			{
				// Reading past the end of a short payload throws here, and the load ends with
				// null.
				container = null;
				AppDebug.DebugLog.PrintWarningZenlavan("DataLoad {0}: {1}", filename, e.Message);
			}
			yield return new EndEnumerator(container);
		}

		static void writeBytes(BinaryWriter writer, byte[] bytes)
		{
			// The -1 marks null, so null and empty arrays come back distinct.
			writer.Write(null == bytes ? -1 : bytes.Length);
			if (null != bytes) writer.Write(bytes);
		}

		static byte[] readBytes(BinaryReader reader)
		{
			int length = reader.ReadInt32();
			return 0 > length ? null : reader.ReadBytes(length);
		}
	}
}

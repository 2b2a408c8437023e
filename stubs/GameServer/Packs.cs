// Stand-in for the game's download server: the resource packs (a file list and a pack file per group) in the format that the
// client's DownloadPackFileManager and PackFileManager read, built from data/packs.json and the views under Assets/Views.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>The name of each group's file list, as the title step asks for it.</summary>
		public const string FILE_LIST = "filelist";

		/// <summary>URL path (download/&lt;group&gt;/&lt;file&gt;, version) -> the bytes served.</summary>
		readonly Dictionary<string, byte[]> _downloads = new Dictionary<string, byte[]>();

		/// <summary>
		/// One pack a group ("&lt;group&gt;000"), holding one entry per asset bundle id of the group in data/packs.json; the group's
		/// file list names it with its size and MD5. "version" changes with the packs' contents.
		/// </summary>
		void BuildPacks()
		{
			var all = new StringBuilder();
			foreach (KeyValuePair<string, JsonNode> group in ReadJson(Path.Combine(_dataDir, "packs.json")).AsObject())
			{
				string packName = group.Key.ToLowerInvariant() + "000";
				var entries = new List<KeyValuePair<string, byte[]>>();
				foreach (JsonNode id in group.Value.AsArray()) entries.Add(new KeyValuePair<string, byte[]>((string)id, Bundle((string)id)));
				byte[] pack = Pack(packName, entries);
				string md5 = Crypt.Md5(pack);
				all.Append(md5);
				_downloads["download/" + group.Key + "/" + packName] = pack;

				// "FL", then "name,size,md5" lines scrambled with the list's name.
				byte[] list = Encoding.ASCII.GetBytes(packName + "," + pack.Length + "," + md5 + "\n");
				Crypt.Scramble(list, FILE_LIST);
				var file = new byte[2 + list.Length];
				file[0] = (byte)'F';
				file[1] = (byte)'L';
				list.CopyTo(file, 2);
				_downloads["download/" + group.Key + "/" + FILE_LIST] = file;
			}
			_downloads["version"] = Encoding.ASCII.GetBytes(Crypt.Md5(Encoding.ASCII.GetBytes(all.ToString())).Substring(0, 8));
		}

		/// <summary>An asset bundle's bytes as the Unity stand-in reads them: "AssetBundle &lt;id&gt;", then "== &lt;asset&gt;" and the lines of each view in Assets/Views/&lt;id&gt;/.</summary>
		byte[] Bundle(string id)
		{
			var text = new StringBuilder("AssetBundle " + id + "\n");
			string dir = Path.Combine(_dataDir, "views", id);
			if (Directory.Exists(dir))
			{
				foreach (string view in Directory.GetFiles(dir, "*.txt"))
				{
					text.Append("== " + Path.GetFileNameWithoutExtension(view) + "\n" + File.ReadAllText(view) + "\n");
				}
			}
			return Encoding.UTF8.GetBytes(text.ToString());
		}

		/// <summary>
		/// A pack file: "PK", the header's end offset, then the header scrambled with the pack's name (entry count, and per entry
		/// its 256-byte name, offset, size, alias 0, unpacked size 0 and 8 reserved bytes), then each entry's data scrambled in
		/// blocks with its name.
		/// </summary>
		static byte[] Pack(string packName, List<KeyValuePair<string, byte[]>> entries)
		{
			const int ENTRY = 280;
			int headSize = 10 + ENTRY * entries.Count;
			var head = new byte[headSize - 6];
			var data = new MemoryStream();
			WriteInt(head, 0, entries.Count);
			for (int i = 0; i < entries.Count; i++)
			{
				int at = 4 + ENTRY * i;
				Encoding.ASCII.GetBytes(entries[i].Key).CopyTo(head, at);
				byte[] bytes = (byte[])entries[i].Value.Clone();
				Crypt.ScrambleBlocks(bytes, entries[i].Key);
				WriteInt(head, at + 256, headSize + (int)data.Length);
				WriteInt(head, at + 260, bytes.Length);
				data.Write(bytes, 0, bytes.Length);
			}
			Crypt.Scramble(head, packName);
			var file = new MemoryStream();
			file.Write(new[] { (byte)'P', (byte)'K' }, 0, 2);
			var size = new byte[4];
			WriteInt(size, 0, headSize);
			file.Write(size, 0, 4);
			file.Write(head, 0, head.Length);
			data.WriteTo(file);
			return file.ToArray();
		}

		static void WriteInt(byte[] bytes, int at, int value)
		{
			for (int i = 0; i < 4; i++) bytes[at + i] = (byte)(value >> (8 * i));
		}
	}
}

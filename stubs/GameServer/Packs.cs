// Stand-in for the game's download server: the packs (a file list and a pack file per group) in the format that the client's
// DownloadPackFileManager and PackFileManager read, built from data/packs.json with the views under Assets/Views, and from the
// files under data/packs/<group>/; and the game's build step that writes a built-in pack (WritePack).
using System;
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
		/// One pack a group ("&lt;group&gt;000"): for each group in data/packs.json, one entry per asset bundle id of the group;
		/// for each folder data/packs/&lt;group&gt;/, one entry per file in it (its path there is its id). The group's file list
		/// names the pack with its size and MD5. "version" changes with the packs' contents.
		/// </summary>
		void BuildPacks()
		{
			var all = new StringBuilder();
			foreach (KeyValuePair<string, JsonNode> group in ReadJson(Path.Combine(_dataDir, "packs.json")).AsObject())
			{
				var entries = new List<KeyValuePair<string, byte[]>>();
				foreach (JsonNode id in group.Value.AsArray()) entries.Add(new KeyValuePair<string, byte[]>((string)id, Bundle((string)id)));
				all.Append(AddGroup(group.Key, entries));
			}
			string[] dirs = Directory.GetDirectories(Path.Combine(_dataDir, "packs"));
			Array.Sort(dirs, StringComparer.Ordinal);
			foreach (string dir in dirs)
			{
				all.Append(AddGroup(Path.GetFileName(dir), Files(dir)));
			}
			_downloads["version"] = Encoding.ASCII.GetBytes(Crypt.Md5(Encoding.ASCII.GetBytes(all.ToString())).Substring(0, 8));
		}

		/// <summary>Serves the group's pack and file list; returns the pack's MD5.</summary>
		string AddGroup(string group, List<KeyValuePair<string, byte[]>> entries)
		{
			string packName = group.ToLowerInvariant() + "000";
			byte[] pack = Pack(packName, entries);
			string md5 = Crypt.Md5(pack);
			_downloads["download/" + group + "/" + packName] = pack;

			// "FL", then "name,size,md5" lines scrambled with the list's name.
			byte[] list = Encoding.ASCII.GetBytes(packName + "," + pack.Length + "," + md5 + "\n");
			Crypt.Scramble(list, FILE_LIST);
			var file = new byte[2 + list.Length];
			file[0] = (byte)'F';
			file[1] = (byte)'L';
			list.CopyTo(file, 2);
			_downloads["download/" + group + "/" + FILE_LIST] = file;
			return md5;
		}

		/// <summary>The files under dir, each with its path there ('/' between folders) as its id.</summary>
		static List<KeyValuePair<string, byte[]>> Files(string dir)
		{
			var entries = new List<KeyValuePair<string, byte[]>>();
			string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				entries.Add(new KeyValuePair<string, byte[]>(Path.GetRelativePath(dir, file).Replace('\\', '/'), File.ReadAllBytes(file)));
			}
			return entries;
		}

		/// <summary>Writes the pack of dir's files to file, the pack named as the file without its extension (a built-in pack).</summary>
		public static void WritePack(string dir, string file)
		{
			File.WriteAllBytes(file, Pack(Path.GetFileNameWithoutExtension(file), Files(dir)));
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

// Stand-in for CRI File System (binder, CPK bind, web install) and CriWare paths: binds check the file, installs really copy from the URL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public static class CriWare
{
	public static string streamingAssetsPath { get { return Application.streamingAssetsPath; } }
}

public class CriFsRequest
{
	protected volatile bool m_done;
	protected volatile string m_error;
	public bool isDone { get { return m_done; } }
	public string error { get { return m_error; } }
}

public class CriFsBindRequest : CriFsRequest
{
	public uint bindId { get; private set; }

	internal CriFsBindRequest(CriFsBinder binder, string path)
	{
		// The bind finishes inside the constructor, so isDone is already true on return; CRI's
		// BindCpk completes later.
		if (File.Exists(path)) bindId = binder.Bind();
		else m_error = "CPK file not found: " + path;
		m_done = true;
	}
}

public class CriFsInstallRequest : CriFsRequest
{
	volatile float m_progress;
	public float progress { get { return m_done ? 1f : m_progress; } }

	internal CriFsInstallRequest(string srcPath, string dstPath) { Task.Run(() => Copy(srcPath, dstPath)); }

	async Task Copy(string src, string dst)
	{
		var cfg = CriFsWebInstaller.s_config;
		var slots = CriFsWebInstaller.s_slots;
		await slots.WaitAsync();
		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(dst)));
			using (var cancel = new CancellationTokenSource())
			{
				Stream input;
				long length;
				cancel.CancelAfter(TimeSpan.FromSeconds(cfg.inactiveTimeoutSec));
				if (src.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || src.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				{
					var resp = await CriFsWebInstaller.s_client.GetAsync(src, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
					if (!resp.IsSuccessStatusCode) throw new IOException("HTTP " + (int)resp.StatusCode + " " + resp.ReasonPhrase + ": " + src);
					length = resp.Content.Headers.ContentLength ?? -1;
					input = await resp.Content.ReadAsStreamAsync(cancel.Token);
				}
				else
				{
					input = File.OpenRead(src.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(src).LocalPath : src);
					length = input.Length;
				}
				using (input)
				using (var output = File.Create(dst))
				{
					var buf = new byte[81920];
					long done = 0;
					int n;
					// A transfer that stays silent for inactiveTimeoutSec is given up.
					while ((n = await input.ReadAsync(buf, 0, buf.Length, cancel.Token)) > 0)
					{
						cancel.CancelAfter(TimeSpan.FromSeconds(cfg.inactiveTimeoutSec));
						await output.WriteAsync(buf, 0, n);
						done += n;
						if (length > 0) m_progress = (float)done / length;
					}
				}
			}
		}
		catch (Exception e)
		{
			m_error = e is OperationCanceledException ? "timeout: " + src : e.Message;
			try { File.Delete(dst); } catch (Exception) { }
		}
		finally { slots.Release(); }
		m_done = true;
	}
}

public static class CriFsWebInstaller
{
	public struct ModuleConfig
	{
		public uint numInstallers;
		public uint inactiveTimeoutSec;
	}

	public static ModuleConfig defaultModuleConfig { get { return new ModuleConfig { numInstallers = 2, inactiveTimeoutSec = 300 }; } }
	internal static ModuleConfig s_config = defaultModuleConfig;
	internal static SemaphoreSlim s_slots = new SemaphoreSlim(2);
	internal static readonly HttpClient s_client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

	// numInstallers transfers run at once; more wait for a free one.
	public static void InitializeModule(ModuleConfig config)
	{
		s_config = config;
		s_slots = new SemaphoreSlim((int)Math.Max(1u, config.numInstallers));
	}
	public static void FinalizeModule() { s_config = defaultModuleConfig; }
}

public class CriFsBinder : IDisposable
{
	static uint s_lastId;
	static readonly Dictionary<uint, CriFsBinder> s_binds = new Dictionary<uint, CriFsBinder>();

	internal uint Bind()
	{
		s_binds[++s_lastId] = this;
		return s_lastId;
	}

	public static void Unbind(uint bindId) { s_binds.Remove(bindId); }

	public void Dispose()
	{
		foreach (var kv in new List<KeyValuePair<uint, CriFsBinder>>(s_binds)) if (kv.Value == this) s_binds.Remove(kv.Key);
	}
}

public static class CriFsUtility
{
	// A relative path is taken from the streaming assets folder; the CPK file must exist.
	public static CriFsBindRequest BindCpk(CriFsBinder targetBinder, string srcPath)
	{
		return new CriFsBindRequest(targetBinder, Path.Combine(CriWare.streamingAssetsPath, srcPath));
	}

	public static CriFsInstallRequest WebInstall(string srcPath, string dstPath) { return new CriFsInstallRequest(srcPath, dstPath); }
}

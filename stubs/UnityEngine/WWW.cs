// Stand-in for Unity (UnityEngine WWW/WWWForm): real HTTP over HttpClient, finished when isDone turns true; file:// reads files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();
		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		volatile bool m_done;
		byte[] m_bytes = new byte[0];
		string m_error;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				try { m_bytes = File.ReadAllBytes(new Uri(url).LocalPath); } catch (Exception e) { m_error = e.Message; }
				m_done = true;
				return;
			}
			Task.Run(() => Send(postData, headers));
		}

		async Task Send(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (var kv in headers)
						if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && req.Content != null)
						{
							req.Content.Headers.Remove(kv.Key);
							req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
						}
				using (var resp = await s_client.SendAsync(req, m_cancel.Token))
				{
					m_bytes = await resp.Content.ReadAsByteArrayAsync(m_cancel.Token);
					if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e) { m_error = e.Message; }
			m_done = true;
		}

		public string url { get; private set; }
		public bool isDone { get { return m_done; } }
		public override bool keepWaiting { get { return !m_done; } }
		/// <summary>
		/// Progress stays 0 until the request ends, then jumps to 1. Unity's WWW reports partial
		/// download progress along the way.
		/// </summary>
		public float progress { get { return m_done ? 1f : 0f; } }
		public string error { get { return m_done ? m_error : null; } }
		public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
		public int size { get { return bytes.Length; } }
		public string text
		{
			get
			{
				var b = bytes;
				int bom = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, bom, b.Length - bom);
			}
		}
		public void Dispose() { if (!m_done) m_cancel.Cancel(); }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public byte[] data
		{
			get
			{
				var parts = m_fields.ConvertAll(kv => WWW.EscapeURL(kv.Key) + "=" + WWW.EscapeURL(kv.Value));
				return Encoding.UTF8.GetBytes(string.Join("&", parts));
			}
		}
		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}
}

/*
 * Carries the reply to one API call: a "0"/"1" result code, result_info naming the outcome, raw
 * JSON in result_data, and session, account and version fields. The JSON can be mapped to an
 * object on the spot with LitJson or in a JobManager task that is polled each frame. DateTimePHP
 * holds a server date and keeps one process-wide server clock offset. ServerDate sets the offset,
 * and EnterUpdate and ExitUpdate freeze and release that clock around a call. Because that state
 * is static, all DateTimePHP users share a single server time.
 */
#define UNITY_EDITOR_LOG

using UnityEngine;
using LitJson;

using System;
using System.Collections;
using System.Text;

using AppDebug;

namespace Zenlavan.WebAPI
{
	/// <summary>
	/// API Response
	/// </summary>
	[System.Serializable()]
	public class APIResponse
	{
		/// <summary>
		/// Holds CODE_FAILED or CODE_SUCCESS; it starts as an empty string, not as either code.
		/// </summary>
		public string result = string.Empty;			//Response結果(通信の成否)

		public string result_info = string.Empty;

		public const string CODE_FAILED = "0";
		public const string CODE_SUCCESS = "1";

		/// <summary>
		/// Raw JSON text of the payload; GetObject and GetObjectAsync map it into objects.
		/// </summary>
		public string result_data = string.Empty;
		public string result_info_debug = string.Empty;

		public string error_info = string.Empty;

		public string session_id = string.Empty;
		public string session_id2 = string.Empty;
		public string session_key = string.Empty;

		public int    result_code;
		public string privilege_info;
		public JsonData version_info;

		public DateTimePHP login_date;

		public string app_id        = null;
		public string gameuser_id   = null;
		public string password      = null;

		public string secure_token  = null;
		public string secret_code   = null;

		public string code          = null;

		public string error_text    = null;

		// ctor
		public APIResponse() {}
		/// <summary>
		/// The JSON proxy builds its failures with CODE_FAILED and an info string such as
		/// "file_not_found", and its success with an empty info string.
		/// </summary>
		public APIResponse(string code, string info, string text = null)
		{
			this.result         = code;
			this.result_info    = info;
			this.error_text     = text;
		}

		//-----------------------------------------------------------------
		// result
		//-----------------------------------------------------------------
		public bool IsSuccess
		{
			// Only the exact code "0" counts as failure, so a default-built response with result
			// "" reports success.
			get {return CODE_FAILED != this.result;}
		}

		/// <summary>
		/// Set by the JSON file proxy: isFromJson on a successful local read, jsonNotFound when the
		/// file was missing or empty.
		/// </summary>
		public bool isFromJson = false;	//このデータがローカルJSONから読み込まれた
		public bool jsonNotFound = false;	//ローカルJSON読み込みに失敗

		//-----------------------------------------------------------------
		// result_data
		//-----------------------------------------------------------------
		/// <summary>
		/// 結果(同期処理)
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public T GetObject<T>() where T : class
		{
			// An empty or null payload gives null without calling the mapper; malformed JSON is
			// left to LitJson to handle.
			return string.IsNullOrEmpty(this.result_data) ? null : LitJson.JsonMapper.ToObject<T>(this.result_data);
		}

		/// <summary>
		/// 結果(同期処理)
		/// </summary>
		public object GetObject(System.Type type)
		{
			return string.IsNullOrEmpty(this.result_data) ? null : LitJson.JsonMapper.ToObject(this.result_data, type);
		}

		/// <summary>
		/// 結果(非同期処理)
		/// </summary>
		/// <typeparam name="T"></typeparam>
		public EnhancedEnumerator GetObjectAsync<T>() where T : class
		{
			return _GetObjectAsync(typeof(T)).AsEnhanced();
		}

		/// <summary>
		/// 結果(非同期処理)
		/// </summary>
		public EnhancedEnumerator GetObjectAsync(System.Type type)
		{
			return _GetObjectAsync(type).AsEnhanced();
		}

		protected IEnumerator _GetObjectAsync(System.Type type)
		{
			// An empty payload finishes at once with a null value and no job is queued.
			if (string.IsNullOrEmpty(this.result_data)) {
				yield return new EndEnumerator(null); yield break;
			}

			var task = Singleton<JobManager>.GetInstance().AddCreateTaskJsonToObject(type, this.result_data);
			if (task != null) {
				// The task is polled once per step, yielding a CriticalEnumerator each time, until
				// it completes; its Object becomes the final value.
				while (!task.IsCompleted) { yield return new CriticalEnumerator(); }
				yield return new EndEnumerator(task.Object);
			} else {
				yield return new EndEnumerator(null);
			}
		}

		/// <summary>
		/// 内容を文字列で取得
		/// </summary>
		/// <param name="isResultDataDump">result_dataもダンプするかどうか</param>
		public string GetString(bool isResultDataDump)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("result : {0}\n", this.result);
			sb.AppendFormat("result_info : {0}\n", this.result_info);
			sb.AppendFormat("result_code : {0}\n", this.result_code);
			sb.AppendFormat("privilege_info : {0}\n", this.privilege_info);
			// The session key shows only when empty; any real key is written as "****".
			sb.AppendFormat("session_key : {0}\n", string.IsNullOrEmpty(this.session_key) ? this.session_key : "****");
			sb.AppendFormat("session_id : {0}\n", this.session_id);
			sb.AppendFormat("session_id2 : {0}\n", this.session_id2);
			sb.AppendFormat("result_info_debug : {0}\n", this.result_info_debug);
			sb.AppendFormat("error_info : {0}\n", this.error_info);
			sb.AppendFormat("jsonNotFound : {0}\n", this.jsonNotFound);
			sb.AppendFormat("isFromJson : {0}\n", this.isFromJson);

			// By default only the length of result_data is printed, so large payloads do not flood
			// the log.
			if (isResultDataDump)
			{
				sb.AppendFormat("result_data : {0}\n", this.result_data);
			}
			else
			{
				sb.AppendFormat("result_data : omit (Length = {0})\n", this.result_data != null ? this.result_data.Length : 0);
			}
			// error_text is printed only when set, and without a trailing newline.
			if (!string.IsNullOrEmpty(this.error_text))
			{
				sb.AppendFormat("error_text : {0}", this.error_text);
			}
			return sb.ToString();
		}
	}

	[System.Serializable()]
	public class DateTimePHP
	{
		/// <summary>
		/// Clock gaps under this many minutes count as no gap, so small drift does not shift the
		/// server time.
		/// </summary>
		private const int   THRESHOLD_MIN = 2;
		/// <summary>
		/// These three statics are shared by every DateTimePHP; the ServerDate setter updates them
		/// together.
		/// </summary>
		private static DateTime                 _serverDateTime = DateTime.UtcNow;
		private static System.TimeSpan          _offset = System.TimeSpan.Zero;
		/// <summary>
		/// While true, AdjustUtcNow returns the frozen _serverDateTime instead of running on from
		/// the device clock.
		/// </summary>
		private static bool                     _nowUpdate = false;

		public string date;
		public string timezone;
		public int    timezone_type;

		// ctor
		public DateTimePHP() {}
		public DateTimePHP(DateTimePHP src)
		{
			if(src == null)
				return;

			this.date           = src.date;
			this.timezone       = src.timezone;
			this.timezone_type  = src.timezone_type;
		}

		//-----------------------------------------------------------------
		// Parse
		//-----------------------------------------------------------------
		public DateTime Parse()
		{
			// A missing or unreadable date falls back to the device's current UTC time, so Parse
			// never throws on bad input. The parse uses the current culture.
			DateTime dateTime;
			// パース失敗したらUTC取る
			if(string.IsNullOrEmpty(this.date) ||
			   !DateTime.TryParse(this.date, out dateTime))
				dateTime = DateTimePHP.UtcNow;

			return dateTime;
		}

		//-----------------------------------------------------------------
		// LocalTime
		//  サーバーのあれをローカルにするだけ
		//-----------------------------------------------------------------
		public DateTime LocalTime()
		{
			// A parsed date with no zone has an unspecified kind, which ToLocalTime treats as UTC.
			return this.Parse().ToLocalTime();
		}

		//-----------------------------------------------------------------
		// ServerDate
		//-----------------------------------------------------------------
		public static DateTimePHP ServerDate
		{
			set
			{
				// A null value is ignored, keeping the previous server time and offset.
				if(value == null)
					return;

				// 日時
				_serverDateTime = value.Parse();

				// タイムオフセット
				TimeSpan offset = _serverDateTime - DateTime.UtcNow;
				// For a device at 12:00:00 UTC, a server time of 12:01:30 is a 1.5-minute gap and
				// gives zero offset; 12:05:00 keeps the full +5 minutes.
				_offset = Math.Abs(offset.TotalMinutes) < THRESHOLD_MIN ? System.TimeSpan.Zero : offset;

				// 更新状態リセット
				_nowUpdate = false;
			}
		}

		//-----------------------------------------------------------------
		// AdjustUtcNow
		//  アレンジされたサーバー時間(UTC)を取得する.
		//  通信更新中は通信前のサーバー時刻を返す
		//-----------------------------------------------------------------
		public static DateTime AdjustUtcNow
		{
			// Outside an update this is device UTC plus the offset, for example 12:00 plus 5
			// minutes gives 12:05.
			get { return _nowUpdate ? _serverDateTime : (DateTime.UtcNow + _offset); }
		}

		//-----------------------------------------------------------------
		// UtcNow
		//-----------------------------------------------------------------
		public static DateTime UtcNow
		{
			get { return DateTime.UtcNow; }
		}

		//-----------------------------------------------------------------
		// ServerOffset
		//-----------------------------------------------------------------
		public static TimeSpan ServerOffset
		{
			get { return _offset; }
		}

		//-----------------------------------------------------------------
		// EnterUpdate()
		//-----------------------------------------------------------------
		public static void EnterUpdate()
		{
			// Freezes AdjustUtcNow at the last saved server time until ExitUpdate or the next
			// ServerDate assignment.
			_nowUpdate = true;
		}

		//-----------------------------------------------------------------
		// ExitUpdate()
		//-----------------------------------------------------------------
		public static void ExitUpdate(DateTimePHP nowDate)
		{
			// With a null date the freeze is released but the old offset stays, because the
			// ServerDate setter ignores null.
			_nowUpdate = false;
			ServerDate = nowDate;
		}

		//-----------------------------------------------------------------
		// SaveLastDateTime()
		//-----------------------------------------------------------------
		public static void SaveLastDateTime()
		{
			// Has no effect during an update, so the frozen value returned there stays unchanged.
			if(_nowUpdate == false)
				_serverDateTime = AdjustUtcNow;
		}
	}
}

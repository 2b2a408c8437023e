/*
 * Decodes this object's stored data stream with a key built from the app id, session key and data
 * size, then turns the resulting JSON into a typed object through a queued job, all as stepwise
 * enumerators. Decode wraps decodeData, which passes on the inner enumerators' steps and ends with
 * an EndEnumerator holding the result; with no stream or empty JSON that result is this instance.
 */
using System.Runtime.Serialization;
using System.Collections;
using System;
using Zenlavan;
using Zenlavan.WebAPI.Response;

namespace App.UserData
{
    [System.Serializable]
    public abstract class CryptUserData : CryptBase
    {
        [SLua.DoNotToLua]
        public CryptUserData()
        {
        }

        [SLua.DoNotToLua]
        public CryptUserData(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

		/// <summary>
		/// Static, so one value is shared by every instance; it is part of the decode key, so it
		/// must be set before decoding.
		/// </summary>
		public static string appId = string.Empty;

        protected virtual string getDecodeKey(string sessionKey)
        {
            // For example, appId "a", session key "s" and dataSize 10 give the key "a s 10".
            return string.Format(
                "{0} {1} {2}",
                appId, sessionKey, dataSize
                );
        }

        public EnhancedEnumerator Decode<T>(string sessionKey)
            where T : CryptUserData
        {
            return Decode(typeof(T), sessionKey);
        }

        public EnhancedEnumerator Decode(Type type, string sessionKey)
        {
            return decodeData(type, sessionKey).AsEnhanced();
        }

        protected virtual IEnumerator decodeData(Type type, string sessionKey)
        {
            CryptUserData obj = this;

			if( dataStream != null )
			{
	            // 復号化
				EnhancedEnumerator decoder =
					decode(getDecodeKey(sessionKey), PackUtility.Version.Default);
	            while (decoder.MoveNext())
	            {
	                yield return decoder.Current;
	            }

	            // jsonファイル
	            string json = decoder.Current as string;

	            if (!string.IsNullOrEmpty(json))
	            {
	                // jsonを渡してオブジェクトにする
	                decoder = jsonToObject(type, json);
	                while (decoder.MoveNext())
	                {
	                    yield return decoder.Current;
	                }
	                // If the job's result is null or not a CryptUserData, obj becomes null instead
	                // of staying this instance.
	                obj = decoder.Current as CryptUserData;
	            }
			}

            yield return new EndEnumerator(obj);
        }

        protected EnhancedEnumerator jsonToObject(Type type, string json)
        {
            return _jsonToObject(type, json).AsEnhanced();
        }

        protected virtual IEnumerator _jsonToObject(Type type, string json)
        {
            JobManager.TaskJsonToObject task =
                Singleton<JobManager>.GetInstance(true).AddCreateTaskJsonToObject(type, json, null);

            if( task != null )
            {
                // Keeps yielding CriticalEnumerator steps until the job completes.
                while (!task.IsCompleted)
                {
                    yield return new CriticalEnumerator();
                }
                yield return new EndEnumerator(task.Object);
            }
            else
            {
                // No task was created, so the result is null.
                yield return new EndEnumerator(null);
            }
        }
    }
}

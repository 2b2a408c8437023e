using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;

using ComponentAce.Compression.Libs.zlib;

namespace Zenlavan
{
	//-----------------------------------------------------------------------
	/// <summary>
	///		Cache 機能共通化クラス.
	/// </summary>
	[SLua.DoNotToLua]
	public class CacheUtility
	{
		//-----------------------------------------------------------------------
		/// <summary>
		///		ZBuffers Cache マネージャー.
		/// </summary>
		private static CacheManagerClassNew<ZBuffers> _cache_ZBuffers = new CacheManagerClassNew<ZBuffers>();
		/// <summary>
		///		MD5CryptoServiceProvider Cache マネージャー.
		/// </summary>
        private static CacheManagerClassNew<MD5CryptoServiceProvider> _cache_MD5provider = new CacheManagerClassNew<MD5CryptoServiceProvider>();
        /// <summary>
        ///		MemoryStream Cache マネージャー.
        /// </summary>
        private static CacheManagerClassNew<MemoryStream> _cache_MemoryStream = new CacheManagerClassNew<MemoryStream>();
        /// <summary>
        ///		BinaryFormatter Cache マネージャー.
        /// </summary>
        private static CacheManagerClassNew<BinaryFormatter> _cache_BinaryFormatter = new CacheManagerClassNew<BinaryFormatter>();
		//-----------------------------------------------------------------------
		/// <summary>
		///		ZBufferの Cache 最大数.
		///		0  : 出来る限り再利用する（メモリ解放はしない）.
		///		0未満 : 無限にメモリは解放しない.
		///		1以上 : 最大値.
		/// </summary>
		private static int _maxCacheSize_ZBuffer = -1;
		/// <summary>
		///		MD5Provider の Cache 最大数.
		///		0  : 出来る限り再利用する（メモリ解放はしない）.
		///		0未満 : 無限にメモリは解放しない.
		///		1以上 : 最大値.
		/// </summary>
		private static int _maxCacheSize_MD5Provider = -1;
		/// <summary>
		///		MemoryStream の Cache 最大数.
		///		0  : 出来る限り再利用する（メモリ解放はしない）.
		///		0未満 : 無限にメモリは解放しない.
		///		1以上 : 最大値.
		/// </summary>
		private static int _maxCacheSize_MemoryStream = -1;
        /// <summary>
        ///		BinaryFormatter の Cache 最大数.
        ///		0  : 出来る限り再利用する（メモリ解放はしない）.
        ///		0未満 : 無限にメモリは解放しない.
        ///		1以上 : 最大値.
        /// </summary>
        private static int _maxCacheSize_BinaryFormatter = -1;
		//-----------------------------------------------------------------------
		/// <summary>
		///		ZBufferCacheの Cache 最大数プロパティ.
		/// </summary>
		public static int MaxCacheSize_ZBuffer
        {
			get { return _maxCacheSize_ZBuffer; }
			set { _maxCacheSize_ZBuffer = value; }
        }
		//-----------------------------------------------------------------------
		/// <summary>
		///		MD5ProviderCacheの Cache 最大数プロパティ.
		/// </summary>
		public static int MaxCacheSize_MD5Provider
        {
			get { return _maxCacheSize_MD5Provider; }
			set { _maxCacheSize_MD5Provider = value; }
        }
		//-----------------------------------------------------------------------
		/// <summary>
		///		MemoryStreamCacheの Cache 最大数プロパティ.
		/// </summary>
		public static int MaxCacheSize_MemoryStream
        {
			get { return _maxCacheSize_MemoryStream; }
			set { _maxCacheSize_MemoryStream = value; }
        }
        //-----------------------------------------------------------------------
        /// <summary>
        ///		BinaryFormatterCacheの Cache 最大数プロパティ.
        /// </summary>
        public static int MaxCacheSize_BinaryFormatter
        {
            get { return _maxCacheSize_BinaryFormatter; }
            set { _maxCacheSize_BinaryFormatter = value; }
        }
        //-----------------------------------------------------------------------
		/// <summary>
		///		Cache 使用されていない数.
		/// </summary>
		public static int InactiveCount_ZBuffer
        {
			get { return _cache_ZBuffers.InactiveCount; }
        }
		//-----------------------------------------------------------------------
		/// <summary>
		///		Cache 使用されていない数.
		/// </summary>
		public static int InactiveCount_MD5Provider
		{
			get { return _cache_MD5provider.InactiveCount; }
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		Cache 使用されていない数.
		/// </summary>
		public static int InactiveCount_MemoryStream
		{
			get { return _cache_MemoryStream.InactiveCount; }
		}
		//-----------------------------------------------------------------------
		/// <summary>
		///		Cache 使用されていない数.
		/// </summary>
		public static int InactiveCount_BinaryFormatter
		{
			get { return _cache_BinaryFormatter.InactiveCount; }
		}
		//-----------------------------------------------------------------------
        /// <summary>
        ///		ZBuffer Cache マネージャー 取得処理.
        /// </summary>
        /// <returns> ZBuffer Cache マネージャー 取得情報. </returns>
        public static CacheManager<ZBuffers>.AutoRelease GetCache_ZBuffer()
        {
            // The cap is read on every request, so changing MaxCacheSize takes effect for the next
            // object handed out.
            return _cache_ZBuffers.GetAutoReleaseCache(_maxCacheSize_ZBuffer);
        }
        //-----------------------------------------------------------------------
        /// <summary>
        ///		MD5CryptoServiceProvider Cache マネージャー 取得処理.
        /// </summary>
        /// <returns> MD5CryptoServiceProvider Cache マネージャー 取得情報. </returns>
        public static CacheManager<MD5CryptoServiceProvider>.AutoRelease GetCache_MD5Provider()
        {
            return _cache_MD5provider.GetAutoReleaseCache(_maxCacheSize_MD5Provider);
        }
        //-----------------------------------------------------------------------
        /// <summary>
        ///		MemoryStream Cache マネージャー 取得処理.
        /// </summary>
        /// <returns> MemoryStream Cache マネージャー 取得情報. </returns>
        public static CacheManager<MemoryStream>.AutoRelease GetCache_MemoryStream()
        {
            // A pooled stream can still hold data from its last user.
            var autoRelease = _cache_MemoryStream.GetAutoReleaseCache(_maxCacheSize_MemoryStream);
			var stream = autoRelease.Value;
			if(null == stream)
            {
				return autoRelease;
            }
			// Rewinding and truncating gives the caller an empty stream; without this, new writes
			// would mix with old bytes.
			stream.Seek(0, SeekOrigin.Begin);
			stream.SetLength(0);
			return autoRelease;
        }
        //-----------------------------------------------------------------------
        /// <summary>
        ///		BinaryFormatter Cache マネージャー 取得処理.
        /// </summary>
        /// <returns> BinaryFormatter Cache マネージャー 取得情報. </returns>
        public static CacheManager<BinaryFormatter>.AutoRelease GetCache_BinaryFormatter()
        {
            return _cache_BinaryFormatter.GetAutoReleaseCache(_maxCacheSize_BinaryFormatter);
        }
    }
}

/*
 * Holds the current language code, which defaults to "ja", and a single localized text mapper.
 */
using UnityEngine;
using Zenlavan;
using Zenlavan.WebAPI;

namespace App
{
	/// <summary>
	/// ローカライズマネージャー
	/// </summary>
	public class LocalizeManager : Zenlavan.Singleton<LocalizeManager>, Zenlavan.ISingleton
	{
		/// <summary>
		/// 言語キーワード指定用.
		/// </summary>
		private string _languageCode = "ja";

		public string LanguageCode { get { return _languageCode; } set { _languageCode = value; } }
		/// <summary>
		/// The mapper is created with the manager and never replaced.
		/// </summary>
		public Zenlavan.LocalizedTextMapper TextMapper { get { return _textMapper; } } Zenlavan.LocalizedTextMapper _textMapper = new Zenlavan.LocalizedTextMapper();

	}
}

/*
 * Stores localized strings in categories keyed by integer, each category a CategoryInfo held in
 * the base class's _masterDataList under the boxed category number. Text arrives three ways:
 * master data through _createDataInfo, XML through SetTextFromXml, and direct SetText calls. All
 * of them go through getCategoryInfo, which creates a missing category for writers and returns
 * null for readers. Reads use the CategoryInfo indexer, which returns text only from
 * LocalizedTextInfo records, so entries stored as other objects are invisible to GetText but still
 * found by TryGetInfo. CreateFileMapDictionary is a separate static parser for an XML list mapping
 * category numbers to names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Zenlavan
{
    /// <summary>
    /// Localized解析用クラス.
    /// </summary>
    //=============================================================
    public class LocalizedTextMapper : MasterDataAccess<WebAPI.Response.LocalizedTextData>
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LocalizedTextMapper()
        {
        } // public LocalizedTextMapper()


        /// <summary>
        /// idでテキストを取得
        /// </summary>
        public string GetText(int category, string textId)
        {
            var cinfo = getCategoryInfo(category, false, false);
            // Returns null both for an unknown category and for an id whose record is missing or
            // is not a LocalizedTextInfo.
            return cinfo != null ? cinfo[textId] : null;
        }   // GetText()

        /// <summary>
        /// `<category>.<id>` の形式で指定されたデータから、
        /// 該当するテキストを取得取る
        /// </summary>
        public string GetText(string categoryTextId)
        {
            // Splits at the first dot only: "3.menu.title" gives category 3 and id "menu.title".
            string[] splitedIds = categoryTextId.Split(new char[] { '.' }, 2);
            // A malformed key returns string.Empty, while an unknown category or id returns null,
            // so a null check alone does not catch both.
            if (2 > splitedIds.Length)
                return string.Empty;

            int category;
            if (!int.TryParse(splitedIds[0], out category))
                return string.Empty;

            var cinfo = getCategoryInfo(category, false, false);
            return cinfo != null ? cinfo[splitedIds[1]] : null;
        }   // GetText()

        /// <summary>
        /// idでテキストをセット(上書き)を取得
        /// </summary>
        public void SetText(int category, string textId, string text)
        {
            // Writers create the category on demand, so a new category number needs no prior
            // CreateCategory.
            var cinfo = getCategoryInfo(category, true, false);
            cinfo[textId] = text;
        }   // SetText()

        /// <summary>
        /// `<category>.<id>` の形式で指定されたデータから、
        /// 該当するテキストをセット(上書き)する
        /// </summary>
        public bool SetText(string categoryTextId, string text)
        {
            string[] splitedIds = categoryTextId.Split(new char[] { '.' }, 2);
            // Returns false without writing only when the key has no dot or the part before it is
            // not an integer; otherwise the category is created if needed.
            if (2 > splitedIds.Length)
                return false;

            int category;
            if (!int.TryParse(splitedIds[0], out category))
                return false;

            var cinfo = getCategoryInfo(category, true, false);
            cinfo[splitedIds[1]] = text;
            return true;
        }   // SetText()

        /// <summary>
        /// idでテキストリストをセット(上書き)を取得
        /// </summary>
        public void SetTextList(int category, KeyValuePair<string, string>[] textList)
        {
            // A null list is a no-op and does not create the category. Entries with a null or
            // empty key are skipped, while null values are stored.
            if (textList == null)
                return;

            var cinfo = getCategoryInfo(category, true, false);
            foreach (var p in textList)
            {
                if (string.IsNullOrEmpty(p.Key))
                    continue;

                cinfo[p.Key] = p.Value;
            }
        }   // SetTextList()

        /// <summary>
        /// 多言語対応の filemap から、category-名前 の Dictionary 作成する
        /// </summary>
        public static Dictionary<int, string> CreateFileMapDictionary(string xmlDocument)
        {
            // ルートタグがないのでべたで指定しちゃいます
            const string TAG_FILE = "file";

            var xml = CommonUtility.newXmlDocument();
            var result = new Dictionary<int, string>();
            // An empty input is logged and yields an empty map; malformed XML makes LoadXml throw
            // an XmlException, which is not caught here.
            if (string.IsNullOrEmpty(xmlDocument))
            {
                AppDebug.DebugLog.PrintErrorZenlavan("XML Document is null or empty");
                return result;
            }
            xml.LoadXml(xmlDocument);
            var fileRoot = xml.DocumentElement;
            var childNodes = fileRoot.HasChildNodes ? fileRoot.ChildNodes : null;
            if (childNodes == null)
                return result;

            // Only children named file that have attributes are read; text and comment nodes have
            // none and are skipped. Example: a file element with category "2" and name " ui " maps
            // 2 to "ui". A missing or non-numeric category, or an empty name, logs an error and
            // skips the entry.
            foreach (System.Xml.XmlNode node in childNodes)
            {
                var attr = node.Attributes;
                if (attr == null || TAG_FILE != node.Name)
                    continue;

                int category;
                var cNode = attr.GetNamedItem("category");
                if (cNode == null || !int.TryParse(cNode.Value, out category))
                {
                    AppDebug.DebugLog.PrintErrorZenlavan("{0} could not parse to int", cNode != null ? cNode.Value : null);
                    continue;
                }

                var nNode = attr.GetNamedItem("name");
                string name = nNode != null ? nNode.Value : null;
                if (string.IsNullOrEmpty(name))
                {
                    AppDebug.DebugLog.PrintErrorZenlavan("`name` is null or empty (category : {0})", category);
                    continue;
                }

                // On a duplicate category the later entry wins, after a warning.
                if (result.ContainsKey(category))
                    AppDebug.DebugLog.PrintWarningZenlavan("overwrite category : {0}", category);

                result[category] = name.Trim();
            }   // foreach

            return result;
        }   // CreateFileMapDictionary()

        /// <summary>
        /// assetpackから取得できるxmlを解析し、指定したカテゴリ内に保存する
        /// </summary>
        public void SetTextFromXml(int category, string xmlDocument)
        {
            var xml = CommonUtility.newXmlDocument();
            // An empty input logs and returns without creating or touching any category.
            if (string.IsNullOrEmpty(xmlDocument))
            {
                AppDebug.DebugLog.PrintErrorZenlavan("XML Document is null or empty");
                return;
            }
            xml.LoadXml(xmlDocument);
            var fileRoot = xml.DocumentElement;
            var childNodes = fileRoot.HasChildNodes ? fileRoot.ChildNodes : null;
            if (childNodes == null)
                return;

            // The category is created only once the XML has a root with children. Existing entries
            // are kept and matching ids overwritten; nothing is cleared.
            var cinfo = getCategoryInfo(category, true, false);
            foreach (System.Xml.XmlNode node in childNodes)
            {
                var attr = node.Attributes;
                string text = node.InnerText;
                string id = null;
                if ("text" != node.Name)
                    continue;
                if (attr != null)
                {
                    var idNode = attr.GetNamedItem("id");
                    id = idNode != null ? idNode.Value : null;
                }
                // Emptiness is tested before trimming, so a text element containing only spaces
                // stores an empty string; elements without an id are dropped.
                if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(text))
                    cinfo[id] = text.Trim();
            }   // foreach
        }   // SetTextFromXml()

        /// <summary>
        /// idでテキストをint化して取得
        /// 
        /// テキストがなかった場合はdefValueが返る
        /// テキストがint化できなかった場合はdefValueが返る
        /// </summary>
        public int ParseInt(int category, string textId, int defValue = 0)
        {
            // A missing category, a missing id or text such as "1.5" all yield defValue;
            // int.TryParse here uses the current culture.
            var text = GetText(category, textId);
            if (string.IsNullOrEmpty(text))
                return defValue;

            int iVal;
            if (!int.TryParse(text, out iVal))
                iVal = defValue;
            
            return iVal;
        } // ParseInt()


        /// <summary>
        /// idでテキストをfloat化して取得
        /// 
        /// テキストがなかった場合はdefValueが返る
        /// テキストがfloat化できなかった場合はdefValueが返る
        /// </summary>
        public float ParseFloat(int category, string textId, float defValue = 0f)
        {
            var text = GetText(category, textId);
            if (string.IsNullOrEmpty(text))
                return defValue;

            float fVal;
            // Parsing is culture-independent and allows a thousands separator, so "1,234.5" gives
            // 1234.5 whatever the device's culture.
            if (!float.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fVal))
                fVal = defValue;

            return fVal;
        } // ParseFloat()


        /// <summary>
        /// 指定のカテゴリの生成
        /// </summary>
        public void CreateCategory(int category, bool withClear)
        {
            // With withClear true, an existing category keeps its object but loses its records and
            // version.
            getCategoryInfo(category, true, withClear);
        }   // CreateCategory()

        /// <summary>
        /// 指定のカテゴリの生成
        /// </summary>
        public void CreateCategory(int[] category, bool withClear)
        {
            if (category == null)
                return;

            foreach (var c in category)
                CreateCategory(c, withClear);
        }   // CreateCategory()

        /// <summary>
        /// 指定のカテゴリのクリアを行う
        /// </summary>
        public void ClearCategory(int category)
        {
            // withCreate is false, so clearing an unknown category does nothing and does not
            // create it.
            getCategoryInfo(category, false, true);
        }   // ClearCategory()


        /// <summary>
        /// 現在保持しているデータから、指定したカテゴリに属するデータを取得.
        /// </summary>
        private CategoryInfo getCategoryInfo(int category, bool withCreate, bool withClear)
        {
            CategoryInfo cinfo;
            object key = category;
            // When the category is absent, readers (withCreate false) get null and no clear
            // happens; writers get a fresh empty CategoryInfo, which is stored before use.
            if (!_masterDataList.Contains(key))
            {
                if (!withCreate)
                    return null;

                cinfo = new CategoryInfo();
                _masterDataList[key] = cinfo;
            }
            else
            {
                // An entry that is not a CategoryInfo comes back as null here.
                cinfo = _masterDataList[key] as CategoryInfo;
            }

            // クリア.
            if (withClear)
            {
                // Clearing empties the version and every record but keeps the same CategoryInfo,
                // so existing references to it stay valid.
                cinfo.version = string.Empty;
                cinfo.dictionary.Clear();
            }

            return cinfo;
        }   // getCategoryInfo()

        /// <summary>
        /// データ情報を作成.
        /// </summary>
        //=================================================================
        protected override IEnumerator _createDataInfo(
              WebAPI.Response.MasterDataBase masterData
            , Func<object[], object, EnhancedEnumerator> func
            , object funcArg
            )
        {
            // Anything other than a LocalizedTextData ends the coroutine with no result and no
            // category created.
            var textData = masterData != null ? masterData as WebAPI.Response.LocalizedTextData : null;
            if (textData == null)
                yield break;

            var categoryInfo = getCategoryInfo(textData.category, true, false);
            if (textData.textList != null)
            {
                bool processed = false;
                // The optional func converts the whole text list. Its intermediate yields are
                // passed through so loading can span several steps, and its final Current is taken
                // as the converted records.
                if (func != null)
                {
                    var coroutine = func(textData.textList as object[], funcArg);
                    while (coroutine.MoveNext())
                        yield return coroutine.Current;

                    var objects = coroutine.Current as object[];
                    if (objects != null)
                    {
                        int realSize;
                        // Records pair with texts by index; on a length mismatch only the shorter
                        // length is used, so 5 converted objects for 4 texts stores 4 entries.
                        if (objects.Length != textData.textList.Length)
                        {
                            AppDebug.DebugLog.PrintWarningZenlavan(
                                  "The length of the 'Objects' and 'textData.textList' are different. {0} != {1}"
                                , objects.Length
                                , textData.textList.Length
                                );

                            realSize = Math.Min(objects.Length, textData.textList.Length);
                        }
                        else
                            realSize = objects.Length;

                        processed = true;
                        for (int i = 0; i < realSize; ++i)
                        {
                            string key = textData.textList[i].textId;
                            if (string.IsNullOrEmpty(key))
                                continue;

                            // Converted objects replace any existing record for the id; if they
                            // are not LocalizedTextInfo, GetText returns null for them.
                            categoryInfo.SetRecord(key, objects[i]);
                        }
                    }   // if(objects != null)
                }   // if(func != null)

                // Falls back to the raw text records when no func is given or when it did not end
                // with an object[].
                if (!processed)
                {
                    foreach (var textInfo in textData.textList)
                    {
                        if (string.IsNullOrEmpty(textInfo.textId))
                            continue;

                        categoryInfo.SetRecord(textInfo.textId, textInfo);
                    }
                }
            }
            // Records from earlier loads stay and only matching ids are replaced; the version is
            // overwritten even when textList is null.
            categoryInfo.version = textData.version;

            // The finished category is the coroutine's result.
            yield return new EndEnumerator(categoryInfo);
        }   // _createDataInfo()

        /// <summary>
        /// Per-category store holding a version string and a dictionary from text id to record;
        /// both are set in each constructor.
        /// </summary>
        protected class CategoryInfo : MasterDataAccessBase.DataInfo
        {
            public CategoryInfo()
            {
                this.version = string.Empty;
                this.dictionary = new Dictionary<object, object>();
            }

            /// <summary>
            /// Presizes the dictionary for a known number of records.
            /// </summary>
            public CategoryInfo(int initialCapacity)
            {
                this.version = string.Empty;
                this.dictionary = new Dictionary<object, object>(initialCapacity);
            }

            /// <summary>
            /// インデクサ.
            /// テキストIDを指定してテキストを取得
            /// </summary>
            public string this[string textId]
            {
                get
                {
                    var info = base[textId] as WebAPI.Response.LocalizedTextInfo;
                    return info != null ? info.text : null;
                }   // get { }

                set
                {
                    // An existing LocalizedTextInfo is edited in place, so other holders of that
                    // record see the new text; any other record under the id is replaced by a new
                    // LocalizedTextInfo.
                    var info = base[textId] as WebAPI.Response.LocalizedTextInfo;
                    if (info == null)
                        base[textId] = new WebAPI.Response.LocalizedTextInfo { textId = textId, text = value };
                    else
                        info.text = value;

                }   // set { }
            }   // public string this[string textId]

            /// <summary>
            /// データをセットしなおす
            /// すでにあるデータをリセットする
            /// </summary>
            public void SetRecord(string textId, object info)
            {
                // Stores any object, unlike the string indexer, which always writes a
                // LocalizedTextInfo.
                base[textId] = info;
            }   // SetRecord()

            /// <summary>
            /// 指定したテキストIDが保持されているかを検索します.
            /// </summary>
            /// <param name="textId">[I] 検索キー</param>
            /// <param name="info">[O] 検索完了時：テキスト情報 検索失敗時：null</param>
            /// <returns>true : テキスト情報あり, false : テキスト情報なし</returns>
            public bool TryGetInfo(string textId, out object info)
            {
                // Any non-null record counts as found, including ones the string indexer would
                // report as null.
                info = base[textId];
                return (null == info) ? false : true;
            }   // TryGetInfo()
        }   // protected class CategoryInfo
    }   // public class LocalizedTextMapper
}

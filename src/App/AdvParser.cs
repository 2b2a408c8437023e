/*
 * Builds an AdvData from an AdvSource in three ordered steps. The text step parses JSON into an
 * id-to-text dictionary. The sequence step turns XML item elements into sequence steps plus a
 * label-to-index map. The last step hands back the filled object. All three share one AdvData
 * captured by their closures, so the serializer's order is what fills it before it is returned.
 * Most failures are logged and skipped; malformed XML makes XmlDocument.LoadXml throw.
 */
namespace App
{
    using Zenlavan;
    using Zenlavan.WebAPI;
    using AppDebug;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;
    using UberLogger;
    using DebugLog = AppDebug.DebugLog;

    public class AdvParser
    {
        public static EnhancedEnumerator LoadAdvData(AdvSource source)
        {
            // Shared by every step below: the first two write into it and the last one returns it.
            AdvData advData = new AdvData();
            return CoroutineManager
                                .BeginSerializer()
                                .Add(
                                    CoroutineManager
                                        .Coroutine(
                                            () =>
                                            {
                                                return CreateTextData(source.GetTextSource(), advData);
                                            })
                                )
                                .Add(
                                    CoroutineManager
                                        .Function(
                                            () =>
                                            {
                                                var doc = source.GetSeqSource();

                                                if (doc == null)
                                                {
                                                    DebugLog.PrintError("App", "Not found");
                                                    return null;
                                                }
                                                // An empty string passes this check and is rejected
                                                // inside CreateSeqData, which logs and leaves the
                                                // sequence data unset.
                                                CreateSeqData(doc, advData);
                                                return null;
                                            }))
                                .Add(
                                    CoroutineManager
                                        .Function(() =>
                                        {
                                            return advData;
                                        }))
                                .GetEnumerator();
        }

        private static IEnumerator CreateTextData(string document, AdvData advData)
        {
            if (string.IsNullOrEmpty(document))
            {
                yield break;
            }

            // Parsing is queued as a job that targets TextSrc[]; the job manager is created here
            // if it does not exist yet.
            var task = JobManager
                            .GetInstance(forceCreate: true)
                            .AddCreateTaskJsonToObject(
                                type: typeof(AdvDefine.TextSrc[]),
                                jsonText: document,
                                callback: null
                            );

            if (task == null)
            {
                Debug.LogError("TextData can't create task");
                yield break;
            }

            // Yields once per pass until the job finishes, so the enclosing coroutine keeps
            // running while the parse is pending.
            while (!task.IsCompleted)
            {
                yield return new CriticalEnumerator();
            }

            var mapper = new Dictionary<string, AdvText>();
            var listData = task.Object as AdvDefine.TextSrc[];

            // On a parse failure the method stops without calling SetTextDic, so this call gives
            // advData no text dictionary.
            if (listData == null)
            {
                Debug.LogError("TextSrc parse error");
                yield break;
            }
            var count = listData.Length;
            for (int i = 0; i < count; i++)
            {
                var prm = listData[i];
                // A later entry overwrites an earlier one with the same id: two entries with id
                // "a" leave only the second text under "a".
                mapper[prm.id] = AdvText.Create(prm.text);
            }

            advData.SetTextDic(mapper);
        }

        /// <summary>
        /// Each accepted item element becomes one AdvSeq, in document order; a label item also
        /// records the index it takes in that list.
        /// </summary>
        private static void CreateSeqData(string xmlDocument, AdvData advData)
        {
            const string NODE_NAME = "item";
            const string SEQ_TAG = "seq";
            const string LABEL_TYPE = "label";
            const string NAME_TAG = "name";

            var xmlDoc = CommonUtility.newXmlDocument();

            var seqList = new List<AdvSeq>();
            var labelDic = new Dictionary<string, int>();

            if (string.IsNullOrEmpty(xmlDocument))
            {
                Debug.LogError("XML Document is null or empty");
                return;
            }
            xmlDoc.LoadXml(xmlDocument);

            var root = xmlDoc.DocumentElement;
            // With no child nodes the method returns before SetSeqList and SetLabelDic, leaving
            // advData's sequence data unset.
            var nl = root.HasChildNodes ? root.ChildNodes : null;

            if (null == nl)
            {
                return;
            }

            foreach (XmlNode node in nl)
            {
                var attrs = node.Attributes;

                // Comment and text nodes have null Attributes, so they are skipped here along with
                // elements not named item.
                if (null == attrs || NODE_NAME != node.Name)
                {
                    continue;
                }

                var typeStr = attrs.GetNamedItem(SEQ_TAG);

                if (null == typeStr)
                {
                    Debug.LogError("CreateSeqData : seq node not found");
                    continue;
                }

                AdvDefine.SeqType type;
                Utility.TryParse(typeStr.Value, out type);

                if (type == AdvDefine.SeqType.UNDEFINE)
                {
                    Debug.LogError("CreateSeqData : seq type not found, {0}", typeStr.Value);
                    continue;
                }

                var attrsDic = new Dictionary<string, string>();
                var numAttrs = attrs.Count;

                for (int i = 0; i < numAttrs; i++)
                {
                    var attr = attrs[i];

                    if (null == attr)
                    {
                        continue;
                    }

                    // Only attribute names listed in SeqParamNames are kept; any other attribute
                    // on the item is dropped silently.
                    if (!AdvDefine.SeqParamNames.ContainsKey(attr.Name))
                    {
                        continue;
                    }

                    attrsDic[attr.Name] = attr.Value;
                }

                // ラベルをチェック
                if (type == AdvDefine.SeqType.LABEL)
                {
                    if (!attrsDic.ContainsKey(NAME_TAG))
                    {
                        Debug.LogError("CreateSeqData : label name not found");
                        continue;
                    }

                    var name = attrsDic[NAME_TAG];

                    // A repeated label name is logged and the duplicate item is left out of the
                    // list entirely, so the first item with that name keeps the mapping.
                    if (labelDic.ContainsKey(name))
                    {
                        Debug.LogError("CreateSeqData : label name already added : {0}", name);
                        continue;
                    }

                    // Recorded before Add, so the value is the index this label item is about to
                    // take: after two earlier items, the label maps to 2 and sits at seqList[2].
                    labelDic[name] = seqList.Count;
                }

                seqList.Add(new AdvSeq(type, attrsDic));
            }

            advData.SetSeqList(seqList);
            advData.SetLabelDic(labelDic);
        }
    }
}

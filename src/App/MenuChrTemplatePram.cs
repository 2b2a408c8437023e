/*
 * Serializable data holder pairing a display name, a detail Text reference and an index string.
 */
using UnityEngine;
using UnityEngine.UI;

namespace App
{
    [System.Serializable]
    public class MenuChrTemplatePram
    {
        public string m_showName;   //表示する名前
        public Text m_DetailText;   //詳細テキスト
        public string m_index;      //ユニオンボイスで使用
    }
}

/*
 * Serializable group of a row's root object and two UI Text labels.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Zenlavan;

namespace App
{
    [Serializable]
    public class teamDPList
    {
        public GameObject m_root;
        public Text m_teamName;
        public Text m_DP;
    }
}

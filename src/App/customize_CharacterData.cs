/*
 * Serializable records, editable in the Unity inspector, that pair a part name or a colour with a
 * display name; one adds a use2Color flag.
 */
namespace App
{
    using UnityEngine;

    [System.Serializable]
    public class PartsData_Object
    {
		public string				m_partsName;
		public string				m_showName;
    }

    [System.Serializable]
    public class PartsData_Object2Color
    {
		public string				m_partsName;
		public string				m_showName;
		public bool					use2Color;
    }

    [System.Serializable]
    public class PartsData_Color
    {
		public Color				m_Color;
		public string				m_showName;
    }

}

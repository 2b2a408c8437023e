using UnityEngine;

namespace App
{
	/// <summary>
	/// Named set of effect prefabs (the children of this object, e.g. "CmnEftList", "HomeEftList").
	/// CreateEft makes a copy of one under parent; headless, a missing prefab gives an empty effect object.
	/// </summary>
	public class EffectList : MonoBehaviour
	{
		public ParticleControl CreateEft(string name, Transform parent)
		{
			Transform prefab = transform.Find(name);
			GameObject go = null != prefab ? Instantiate(prefab.gameObject) : new GameObject();
			go.name = name;
			go.transform.SetParent(parent, false);
			go.SetActive(true);
			var eft = go.GetComponent<ParticleControl>();
			if (null == eft) eft = go.AddComponent<ParticleControl>();
			return eft;
		}
	}
}

using UnityEngine;

namespace App
{
	/// <summary>
	/// The case model shown on Home: one child OpenCaseCtrl per case type, named after the type; SetCaseType
	/// shows the one of the case in the slot.
	/// </summary>
	public class OpenCaseRootCtrl : MonoBehaviour
	{
		OpenCaseCtrl.CaseType m_CaseType = OpenCaseCtrl.CaseType.NONE;
		OpenCaseCtrl m_Current = null;

		/// <summary>The case type shown.</summary>
		public OpenCaseCtrl.CaseType CaseType { get { return m_CaseType; } }

		/// <summary>Shows the model of this case type and hides the others.</summary>
		public void SetCaseType(OpenCaseCtrl.CaseType type)
		{
			m_CaseType = type;
			m_Current = null;
			// The model of a type is the child named after it; a placeholder grows it.
			Transform model = transform.Find(type.ToString());
			foreach (OpenCaseCtrl ctrl in GetComponentsInChildren<OpenCaseCtrl>(true))
			{
				if (null != model && ctrl.transform == model) { continue; }
				ctrl.gameObject.SetActive(false);
			}
			if (null == model) { return; }
			model.gameObject.SetActive(true);
			m_Current = model.GetComponent<OpenCaseCtrl>();
			if (null == m_Current) { m_Current = model.gameObject.AddComponent<OpenCaseCtrl>(); }
		}

		/// <summary>Plays the shown case's opening for this rarity.</summary>
		public System.Collections.IEnumerator PlayOpen(int rare)
		{
			if (null == m_Current) { SetCaseType(m_CaseType); }
			if (null == m_Current) { yield break; }
			var coroutine = m_Current.PlayOpen(rare);
			while (coroutine.MoveNext()) { yield return coroutine.Current; }
		}
	}
}

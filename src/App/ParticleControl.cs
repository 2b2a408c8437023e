using UnityEngine;

namespace App
{
	/// <summary>
	/// Root of an effect object. A positive Life counts down each frame; the object is destroyed
	/// when it runs out. Life 0 or less keeps the effect until it is destroyed by its owner.
	/// </summary>
	public class ParticleControl : MonoBehaviour
	{
		private float m_Life = 0f;

		public float Life
		{
			get { return m_Life; }
			set { m_Life = value; }
		}

		void Update()
		{
			if (0f >= m_Life) return;
			m_Life -= Time.deltaTime;
			if (0f >= m_Life) Destroy(gameObject);
		}
	}
}

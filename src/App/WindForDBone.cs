/*
 * Pushes wind into every DynamicBone found under this object. The bones are gathered once in
 * Start. Each frame the 2D vector field is sampled at this object's position, and its direction is
 * smoothed over frames. A time-based wave sway is then added, scaled by the field strength. The
 * result goes to each bone's m_Force times its m_WindRate, skipping bones with m_DisableWind set.
 * Without a VectorFieldManager instance, or with near-zero wind, bones get a zero force.
 */
using UnityEngine;
using System.Collections.Generic;

// 草木用風ツール
namespace App
{
	public class WindForDBone : MonoBehaviour
	{
		const float MaxPower = 100.0f;

		List<DynamicBone> mDBone = new List<DynamicBone>();
		Vector3 mWindParam = Vector3.zero;
		/// <summary>
		/// Smoothed wind direction that persists between frames. Its y stays 0 because only x and z
		/// are written.
		/// </summary>
		Vector3 mPrevParam;

		void Start()
		{
			mDBone.AddRange(GetComponentsInChildren<DynamicBone>());
		}

		// Update is called once per frame
		void Update()
		{
			if (mDBone.Count == 0)
			{
				return;
			}
		
			Vector3 forceVector = GetWindParam(transform.position);
			for (int i = 0; i < mDBone.Count; i++)
			{
				if (mDBone[i].m_DisableWind)
				{
					continue;
				}
				mDBone[i].m_Force = forceVector * mDBone[i].m_WindRate;
			}
		}

		/// <summary>風速を取得</summary>
		private Vector3 GetWindParam(Vector3 centerPos)
		{
			if (LocalSystem<VectorFieldManager>.Instance == null)
			{
				return Vector3.zero;
			}

			// 風速を取得する
			Vector2 vec = LocalSystem<VectorFieldManager>.Instance.GetVector(centerPos.x, centerPos.z);
			// Strength is capped at MaxPower, 100.
			float pow = Mathf.Min(vec.magnitude, MaxPower);

			if (pow < 0.0001f)
			{
				// Returning early leaves mPrevParam unchanged, so smoothing resumes from the old
				// direction when wind returns.
				return Vector3.zero;
			}

			vec.Normalize();
			
			// 方向を渡す
			mWindParam.x = vec.x;
			// The field's 2D y axis maps to world z.
			mWindParam.z = vec.y;// Z

			// Each call moves 20% toward the new direction. For example, starting at zero toward
			// (1,0,0) gives 0.2 x, then 0.36.
			mPrevParam = Vector4.Lerp(mPrevParam, mWindParam, 0.2f);

			return DetailBending(centerPos, mPrevParam, pow);
		}

		static readonly Vector4 Freq = new Vector4(1.975f, 0.793f, 0.375f, 0.193f);
		private Vector3 DetailBending(Vector3 pos, Vector3 wind , float pow)
		{
			// Phases come from position, so objects at different places sway out of step.
			float fObjPhase = pos.x + pos.y + pos.z;
			float fBranchPhase = fObjPhase + 1.0f;
			float fVtxPhase = pos.x * fBranchPhase + pos.y * fBranchPhase + pos.z * fBranchPhase;

			Vector2 vWavesIn = Vector2.zero;
			vWavesIn.x = Time.time + fVtxPhase;
			vWavesIn.y = Time.time + fBranchPhase;

			Vector4 vWaves = Vector4.zero;
			// For non-negative input, each frac × 2 - 1 lies in [-1, 1), forming a sawtooth at
			// that frequency before smoothing.
			vWaves.x = (vWavesIn.x * Freq.x % 1.0f) * 2 - 1;
			vWaves.y = (vWavesIn.x * Freq.y % 1.0f) * 2 - 1;
			vWaves.z = (vWavesIn.y * Freq.z % 1.0f) * 2 - 1;
			vWaves.w = (vWavesIn.y * Freq.w % 1.0f) * 2 - 1;

			vWaves = Utility.SmoothTriangleWave(vWaves);

			Vector2 vWavesSum = Vector2.zero;
			vWavesSum.x = vWaves.x + vWaves.y;
			vWavesSum.y = vWaves.z + vWaves.w;

			// オリジナルは2.0mのモデルに対して値が設定されていると思う。大まかに体長5mくらいと思われるので、その分の係数を乗せつつ、ちょっと調整
			pow *= 0.04f;

			// ３Ｄ木とか1.0から2.0mくらいある
			Vector3 vScales = -transform.forward * 0.025f;
			vScales.y = 0.1f;
			Vector3 worldVec = Vector3.zero;
			// The x and z sway follow this object's backward axis, while y uses a fixed 0.1 scale.
			worldVec.x = (vWavesSum.x * vScales.x + wind.x * vWavesSum.y * 0.1f) * pow;
			worldVec.y = (vWavesSum.y * vScales.y + wind.y * vWavesSum.y * 0.1f) * pow;// これつけると高揺れ
			worldVec.z = (vWavesSum.x * vScales.z + wind.z * vWavesSum.y * 0.1f) * pow;

			// The steady directional push is added on top of the wave sway, both scaled by the
			// reduced strength.
			worldVec += wind *  pow;// ある意味コレが揺れ要素な気がす

			return worldVec;
		}
	}
}

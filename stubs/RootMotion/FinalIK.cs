// Stand-in for FinalIK (RootMotion.FinalIK: LimbIK, GrounderIK, LookAtIK and their solvers): components that keep their chains, targets and weights; no skeleton is solved headless.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
	[Serializable]
	public class IKSolverLimb
	{
		public Transform root, bone1, bone2, bone3;

		public void SetChain(Transform bone1, Transform bone2, Transform bone3, Transform root)
		{
			// Only stores the bones; FinalIK's SetChain also initiates the solver on root.
			this.bone1 = bone1; this.bone2 = bone2; this.bone3 = bone3; this.root = root;
		}
	}

	public class LimbIK : MonoBehaviour
	{
		public IKSolverLimb solver = new IKSolverLimb();
	}

	[Serializable]
	public class Grounding
	{
		public LayerMask layers;
	}

	public class GrounderIK : MonoBehaviour
	{
		public float weight = 1f;
		public LimbIK[] legs;
		public Transform pelvis, characterRoot;
		public Grounding solver = new Grounding();
	}

	[Serializable]
	public class IKSolverLookAt
	{
		[Serializable]
		public class LookAtBone
		{
			public Transform transform;
			public LookAtBone(Transform transform) { this.transform = transform; }
		}

		public Transform target;
		public float IKPositionWeight = 1f, bodyWeight, headWeight, eyesWeight, clampWeight, clampWeightHead, clampWeightEyes;
		public int clampSmoothing;
		public LookAtBone[] spine = new LookAtBone[0], eyes = new LookAtBone[0];
		public LookAtBone head;
	}

	public class LookAtIK : MonoBehaviour
	{
		public IKSolverLookAt solver = new IKSolverLookAt();
	}
}

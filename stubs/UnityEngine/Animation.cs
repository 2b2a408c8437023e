// Stand-in for Unity (UnityEngine animation): Animator with parameters and named states on the game clock (no clips), AnimationCurve.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		// State machine behaviours of the controller's states (none unless given).
		internal readonly List<StateMachineBehaviour> m_behaviours = new List<StateMachineBehaviour>();
	}

	public class Avatar : Object { }

	public abstract class StateMachineBehaviour : Object
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
	}

	public struct AnimatorStateInfo
	{
		internal string m_name;
		internal int m_hash;
		internal float m_time, m_speed, m_length;
		internal bool m_default;

		// A name matches the state's name or its full path ("Layer.State"). The controllers are not here, so a layer's
		// default state (before any Play) answers to the project's default-state names ("Default", "..._Def_mot").
		public bool IsName(string name)
		{
			if (m_default && name != null) return name.Contains("Def");
			if (m_name == null || name == null) return false;
			return m_name == name || m_name.EndsWith("." + name) || name.EndsWith("." + m_name);
		}
		public int fullPathHash { get { return m_hash; } }
		public int shortNameHash { get { return m_name == null ? 0 : Animator.StringToHash(m_name.Substring(m_name.LastIndexOf('.') + 1)); } }
		public float normalizedTime { get { return m_time; } }
		public float speed { get { return m_speed; } }
		public float length { get { return m_length; } }
	}

	public enum HumanBodyBones
	{
		Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
		LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
	}

	// Each state lasts one second and loops: normalizedTime runs with the scaled game time times speed. Parameters do not
	// move states (no controller graph); Play/CrossFade do, at once (no transition time).
	public class Animator : Behaviour
	{
		sealed class State { public string name; public int hash; public float time; public double stamp; public bool isDefault; }

		static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();
		readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
		readonly Dictionary<int, State> m_states = new Dictionary<int, State>();
		float m_speed = 1f;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public Avatar avatar { get; set; }
		public bool applyRootMotion { get; set; }
		public Vector3 deltaPosition { get { return Vector3.zero; } }
		public Quaternion deltaRotation { get { return Quaternion.identity; } }
		public float speed
		{
			get { return m_speed; }
			set { foreach (var s in m_states.Values) Fold(s); m_speed = value; }
		}

		// Unity's hash of a name: CRC-32 of its UTF-8 bytes.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (var b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			int h = (int)~crc;
			lock (s_names) s_names[h] = name;
			return h;
		}

		T Get<T>(int id) { object v; return m_params.TryGetValue(id, out v) && v is T t ? t : default(T); }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { m_params[id] = true; }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { m_params[id] = false; }
		public void SetBool(string name, bool value) { m_params[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { m_params[id] = value; }
		public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
		public bool GetBool(int id) { return Get<bool>(id); }
		public void SetInteger(string name, int value) { m_params[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { m_params[id] = value; }
		public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
		public int GetInteger(int id) { return Get<int>(id); }
		public void SetFloat(string name, float value) { m_params[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { m_params[id] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value, dampTime, deltaTime); }
		// Damped: moves toward the value by the share deltaTime/dampTime of the gap.
		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			float cur = Get<float>(id);
			m_params[id] = dampTime <= 0f ? value : cur + (value - cur) * Mathf.Clamp01(deltaTime / dampTime);
		}
		public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
		public float GetFloat(int id) { return Get<float>(id); }

		// Brings the state's time up to now, so a speed change only affects what follows.
		void Fold(State s)
		{
			s.time += (float)(Time.s_time - s.stamp) * m_speed;
			s.stamp = Time.s_time;
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(stateNameHash, layer, normalizedTime); }
		public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) { Enter(StringToHash(stateName), layer, fixedTime); }
		public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity) { Enter(stateNameHash, layer, fixedTime); }
		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(StringToHash(stateName), layer, normalizedTime); }
		public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(stateNameHash, layer, normalizedTime); }
		public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer = -1, float fixedTime = 0f) { Enter(StringToHash(stateName), layer, fixedTime); }
		public void CrossFadeInFixedTime(int stateNameHash, float transitionDuration, int layer = -1, float fixedTime = 0f) { Enter(stateNameHash, layer, fixedTime); }

		// Sets the layer's current state; a new state starts at the given time (default 0), replaying the same state keeps it unless a time is given.
		void Enter(int hash, int layer, float time)
		{
			if (layer < 0) layer = 0;
			State old;
			m_states.TryGetValue(layer, out old);
			bool same = old != null && !old.isDefault && old.hash == hash;
			if (same && float.IsNegativeInfinity(time)) return;
			string name;
			lock (s_names) s_names.TryGetValue(hash, out name);
			var s = new State { name = name ?? hash.ToString(), hash = hash, time = float.IsNegativeInfinity(time) ? 0f : time, stamp = Time.s_time };
			var behaviours = runtimeAnimatorController != null ? runtimeAnimatorController.m_behaviours.ToArray() : new StateMachineBehaviour[0];
			if (old != null && !same) foreach (var b in behaviours) b.OnStateExit(this, Info(old), layer);
			m_states[layer] = s;
			if (!same) foreach (var b in behaviours) b.OnStateEnter(this, Info(s), layer);
		}

		AnimatorStateInfo Info(State s)
		{
			if (s == null) return new AnimatorStateInfo();
			Fold(s);
			return new AnimatorStateInfo { m_name = s.name, m_hash = s.hash, m_time = s.time, m_speed = m_speed, m_length = 1f, m_default = s.isDefault };
		}

		// A layer that has played nothing is in its default state, running from the first time it is looked at.
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			State s;
			if (!m_states.TryGetValue(layerIndex, out s)) m_states[layerIndex] = s = new State { isDefault = true, stamp = Time.s_time };
			return Info(s);
		}
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public bool IsInTransition(int layerIndex) { return false; }

		public void Rebind() { m_states.Clear(); m_params.Clear(); }

		// The bone's transform: the descendant named after the bone, made under the animator's object when missing.
		public Transform GetBoneTransform(HumanBodyBones humanBoneId)
		{
			var name = humanBoneId.ToString();
			foreach (var t in GetComponentsInChildren<Transform>(true)) if (t.name == name) return t;
			var go = new GameObject(name, typeof(Transform), !gameObject.m_isAsset) { m_isAsset = gameObject.m_isAsset };
			go.transform.SetParentRaw(transform);
			return go.transform;
		}
	}

	public struct Keyframe
	{
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

		// Hermite between the keys around the time; clamped outside them.
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				var a = keys[i - 1];
				var b = keys[i];
				if (time > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0f) return b.value;
				float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
	}
}

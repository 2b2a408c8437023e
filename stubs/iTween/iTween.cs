// Stand-in for iTween (Hash, MoveTo, ScaleTo, EaseType): a component on the target that eases its position or scale over the given time on the frame loop.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only these three ease types exist here, so any other name throws in Enum.Parse. iTween has
	/// many more, such as linear and spring.
	/// </summary>
	public enum EaseType { easeOutQuad, easeInOutQuad, easeOutExpo }

	bool m_Scale, m_Local, m_Done;
	float m_Time = 1f, m_Elapsed;
	EaseType m_Ease = EaseType.easeOutExpo;
	Vector3 m_From, m_To;

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, false); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, true); }

	static void Launch(GameObject target, Hashtable args, bool scale)
	{
		// A new tween of the same kind replaces the one running on the object.
		foreach (var old in target.GetComponents<iTween>())
			if (old.m_Scale == scale && !old.m_Done) { old.m_Done = true; Destroy(old); }
		var tw = target.AddComponent<iTween>();
		tw.m_Scale = scale;
		tw.m_Local = scale || (args.Contains("isLocal") && (bool)args["isLocal"]);
		if (args.Contains("time")) tw.m_Time = Convert.ToSingle(args["time"]);
		if (args.Contains("easeType"))
		{
			object e = args["easeType"];
			tw.m_Ease = e is string s ? (EaseType)Enum.Parse(typeof(EaseType), s) : (EaseType)e;
		}
		tw.m_From = tw.m_To = tw.Value;
		if (args.Contains("position")) tw.m_To = (Vector3)args["position"];
		if (args.Contains("x")) tw.m_To.x = Convert.ToSingle(args["x"]);
		if (args.Contains("y")) tw.m_To.y = Convert.ToSingle(args["y"]);
		if (args.Contains("z")) tw.m_To.z = Convert.ToSingle(args["z"]);
	}

	Vector3 Value
	{
		get { return m_Scale ? transform.localScale : m_Local ? transform.localPosition : transform.position; }
		set { if (m_Scale) transform.localScale = value; else if (m_Local) transform.localPosition = value; else transform.position = value; }
	}

	void Update()
	{
		if (m_Done) return;
		m_Elapsed += Time.deltaTime;
		float p = m_Time > 0f ? Mathf.Clamp01(m_Elapsed / m_Time) : 1f;
		Value = p >= 1f ? m_To : Vector3.LerpUnclamped(m_From, m_To, Ease(p));
		if (p >= 1f) { m_Done = true; Destroy(this); }
	}

	float Ease(float p)
	{
		switch (m_Ease)
		{
			case EaseType.easeOutQuad: return 1f - (1f - p) * (1f - p);
			case EaseType.easeInOutQuad: return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
			default: return 1f - Mathf.Pow(2f, -10f * p);
		}
	}
}

// Stand-in for Photon PUN 1 (PhotonView): view ids and owners for one local player; RPCs run the [PunRPC] methods on this GameObject.
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
	int m_viewId, m_ownerId;

	public static PhotonView Get(Component component) { return component.GetComponent<PhotonView>(); }

	public int viewID
	{
		get { return m_viewId; }
		set { m_ownerId = value / PhotonNetwork.MAX_VIEW_IDS; m_viewId = value; }
	}
	// The player whose id the view id carries, if that player is here; scene views have none.
	public PhotonPlayer owner { get { return m_ownerId == PhotonNetwork.player.ID ? PhotonNetwork.player : null; } }
	// Own view, or one whose owner is absent, which the master client (the local player) controls.
	public bool isMine { get { return owner != null || PhotonNetwork.player.IsMasterClient; } }

	// Others reach nobody here; All and MasterClient reach the local player at once.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) return;
		Execute(methodName, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (targetPlayer == null) { Debug.LogError("RPC \"" + methodName + "\" failed: the target player is null."); return; }
		if (targetPlayer == PhotonNetwork.player) Execute(methodName, parameters);
	}

	void Execute(string methodName, object[] args)
	{
		if (!PhotonNetwork.inRoom) { Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all."); return; }
		args = args ?? new object[0];
		bool found = false;
		foreach (var b in GetComponents<UnityEngine.MonoBehaviour>())
			foreach (var m in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), true) || !Fits(m.GetParameters(), args)) continue;
				found = true;
				object r;
				try { r = m.Invoke(b, args); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
				if (r is IEnumerator routine) b.StartCoroutine(routine);
				break;
			}
		if (!found) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute that takes " + args.Length + " argument(s).");
	}

	static bool Fits(ParameterInfo[] ps, object[] args)
	{
		if (ps.Length != args.Length) return false;
		for (int i = 0; i < ps.Length; i++)
		{
			var t = ps[i].ParameterType;
			var a = args[i];
			if (a == null ? t.IsValueType : !t.IsInstanceOfType(a) && !(t.IsEnum && Enum.GetUnderlyingType(t) == a.GetType())) return false;
		}
		return true;
	}
}

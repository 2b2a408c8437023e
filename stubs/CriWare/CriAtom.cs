// Stand-in for CRI ADX2 (CriAtom, CriAtomEx, CriAtomSource, playbacks, categories): no audio device; cue sheets and play status kept as data.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CriAtomCueSheet
{
	public string name = "";
	public string acbFile = "";
	public string awbFile = "";
	public CriAtomExAcb acb;
}

public class CriAtomExAcb
{
	// ACB data is not decoded here (no sound engine), so no cue names are known.
	public CriAtomEx.CueInfo[] GetCueInfoList() { return new CriAtomEx.CueInfo[0]; }
}

// The scene's sheet list; the static calls work on the CriAtom in the scene (one is made if missing).
public class CriAtom : MonoBehaviour
{
	public CriAtomCueSheet[] cueSheets = new CriAtomCueSheet[0];

	static CriAtom Scene(bool create)
	{
		var atom = FindObjectOfType<CriAtom>();
		return atom != null || !create ? atom : new GameObject("CRIWARE").AddComponent<CriAtom>();
	}

	public static CriAtomCueSheet AddCueSheet(string name, string acbFile, string awbFile, CriFsBinder binder)
	{
		var atom = Scene(true);
		var sheet = new CriAtomCueSheet { name = name, acbFile = acbFile, awbFile = awbFile, acb = new CriAtomExAcb() };
		var list = new List<CriAtomCueSheet>(Array.FindAll(atom.cueSheets, s => s.name != name)) { sheet };
		atom.cueSheets = list.ToArray();
		return sheet;
	}

	public static void RemoveCueSheet(string name)
	{
		var atom = Scene(false);
		if (atom != null) atom.cueSheets = Array.FindAll(atom.cueSheets, s => s.name != name);
	}

	public static CriAtomExAcb GetAcb(string cueSheetName)
	{
		var atom = Scene(false);
		var sheet = atom == null ? null : Array.Find(atom.cueSheets, s => s.name == cueSheetName);
		return sheet == null ? null : sheet.acb;
	}
}

public static class CriAtomEx
{
	public struct CueInfo { public string name; }
	public enum ResumeMode { AllPlayback, PausedPlayback, PreparedPlayback }

	static string s_acf;
	// A relative path is taken from the streaming assets folder, as a CPK's; the ACF file must exist.
	public static void RegisterAcf(CriFsBinder binder, string acfPath)
	{
		if (!System.IO.File.Exists(System.IO.Path.Combine(CriWare.streamingAssetsPath, acfPath))) Debug.LogError("[CRIWARE] ACF file not found: " + acfPath);
		else s_acf = acfPath;
	}
	public static void UnregisterAcf() { s_acf = null; }
}

public static class CriAtomExCategory
{
	static readonly Dictionary<string, float> s_volumes = new Dictionary<string, float>();
	public static void SetVolume(string name, float volume) { s_volumes[name] = volume; }
}

// A playback is Prep in the frame it starts, then Playing for a fixed time of real time (frozen while paused), then Removed.
public struct CriAtomExPlayback
{
	public enum Status { Prep, Playing, Removed }
	const double Length = 1.0;

	sealed class Voice { public int frame; public double start, pausedAt = -1; }
	static readonly Dictionary<uint, Voice> s_voices = new Dictionary<uint, Voice>();
	static uint s_lastId;
	internal uint id;

	static double Now { get { return Time.realtimeSinceStartup; } }

	internal static CriAtomExPlayback Start()
	{
		s_voices[++s_lastId] = new Voice { frame = Time.frameCount, start = Now };
		return new CriAtomExPlayback { id = s_lastId };
	}

	public Status status
	{
		get
		{
			Voice v;
			if (!s_voices.TryGetValue(id, out v)) return Status.Removed;
			if (v.frame == Time.frameCount) return Status.Prep;
			if ((v.pausedAt >= 0 ? v.pausedAt : Now) - v.start < Length) return Status.Playing;
			s_voices.Remove(id);
			return Status.Removed;
		}
	}

	public void Stop() { s_voices.Remove(id); }

	public void Pause()
	{
		Voice v;
		if (s_voices.TryGetValue(id, out v) && v.pausedAt < 0) v.pausedAt = Now;
	}

	// Nothing is prepared without playing here, so only paused playbacks resume.
	public void Resume(CriAtomEx.ResumeMode mode)
	{
		Voice v;
		if (mode == CriAtomEx.ResumeMode.PreparedPlayback || !s_voices.TryGetValue(id, out v) || v.pausedAt < 0) return;
		v.start += Now - v.pausedAt;
		v.pausedAt = -1;
	}
}

public class CriAtomSource : MonoBehaviour
{
	public string cueSheet = "";
	public string cueName = "";
	public bool use3dPositioning;
	readonly List<CriAtomExPlayback> m_playbacks = new List<CriAtomExPlayback>();

	// Plays only from a sheet that has been added; otherwise the playback is Removed at once.
	public CriAtomExPlayback Play(string cueName)
	{
		this.cueName = cueName;
		if (CriAtom.GetAcb(cueSheet) == null)
		{
			Debug.LogError("[CRIWARE] Cue sheet \"" + cueSheet + "\" is not loaded.");
			return default(CriAtomExPlayback);
		}
		var pb = CriAtomExPlayback.Start();
		m_playbacks.RemoveAll(p => p.status == CriAtomExPlayback.Status.Removed);
		m_playbacks.Add(pb);
		return pb;
	}

	public void Stop()
	{
		foreach (var pb in m_playbacks) pb.Stop();
		m_playbacks.Clear();
	}

	void OnDestroy() { Stop(); }
}

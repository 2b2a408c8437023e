using System;
using UnityEngine;
using Zenlavan;

/// <summary>
/// Base of the game's image effects (after Standard Assets' PostEffectsBase): support state, material
/// creation and registration with App.PostEffectManager, which can switch an effect type off.
/// </summary>
public class PostEffects : MonoBehaviour
{
	protected Camera m_Camera;
	protected bool m_IsSupported = true;
	bool m_ForceNotSupported;

	public virtual bool CheckResources() { return m_IsSupported; }

	protected virtual void Start()
	{
		m_Camera = GetComponent<Camera>();
		CheckResources();
	}

	protected virtual void OnDisable() { }

	// No device limits headless: only the game's setting (PostEffectManager.SetSupported) makes an effect unsupported.
	public void SetForceNotSupported(bool force)
	{
		m_ForceNotSupported = force;
		CheckSupport(false);
	}

	protected bool CheckSupport(bool needDepth)
	{
		m_IsSupported = !m_ForceNotSupported;
		if (!m_IsSupported) enabled = false;
		return m_IsSupported;
	}

	protected void ReportAutoDisable()
	{
		Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
	}

	// No shader, no material (nothing is drawn headless); an existing material for the same shader is kept.
	protected Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
	{
		if (s == null) return null;
		if (m2Create != null && m2Create.shader == s) return m2Create;
		return new Material(s) { hideFlags = HideFlags.DontSave };
	}

	// The player swaps in the loaded shader of the same name; here every shader name already is one object (Shader.Find).
	protected void RemapShader(ref Shader shader) { }

	/// <summary>Registers this effect with App.PostEffectManager (AddData(type, effect, isAwake)).</summary>
	protected void RegisterManager(bool isAwake)
	{
		SingletonGO<App.PostEffectManager>.GetInstance(true).AddData(GetType(), this, isAwake);
	}
}

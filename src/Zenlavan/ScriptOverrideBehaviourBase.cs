namespace Zenlavan
{
	/// <summary>
	/// スクリプト内で Awake を使う場合の継承元。
	/// Awake から AwakeScript を呼び出します。
	/// </summary>
	public abstract class ScriptOverrideBehaviourBase : ScriptBehaviourBase
	{
#pragma warning disable 109

		/// <summary>
		/// "new" hides the base Awake so that this class's Awake runs in its place with no script
		/// module, name or buffer.
		/// </summary>
		private new void Awake()
		{
			AwakeScript(null, null, null, false);
		}

#pragma warning restore 109
	}
}

using UnityEngine;

/// <summary>
/// Simple Draw-Only-In-Inspector implementation.
/// Decorate SerializedFields with it to see their value.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
	public ReadOnlyAttribute ()
	{
	}
}

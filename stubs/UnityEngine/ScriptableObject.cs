// Stand-in for Unity (UnityEngine core): ScriptableObject, a data asset object.
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}
}

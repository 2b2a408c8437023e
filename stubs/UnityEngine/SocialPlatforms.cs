// Stand-in for Unity (UnityEngine.SocialPlatforms): the namespace that a script imports; nothing in it is called.
namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform { }
}

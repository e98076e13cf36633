// Stand-in for UnityEngine.Social (Unity's social platform hook, headless): it holds the active platform,
// which a sign-in library (Google Play Games) sets when it activates.
namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static SocialPlatforms.ISocialPlatform Active { get; set; }
	}
}

// Stand-in for UnityEngine.SocialPlatforms.Impl: src/ names the namespace only; one plain holder type gives it a body.
namespace UnityEngine.SocialPlatforms.Impl
{
	public class UserProfile
	{
		public string userName = "", id = "";
		public override string ToString() => id + " - " + userName;
	}
}

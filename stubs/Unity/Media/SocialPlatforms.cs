// Stand-in for Unity's UnityEngine.SocialPlatforms.Impl: src imports the namespace only; one plain profile type keeps it present.
namespace UnityEngine.SocialPlatforms.Impl
{
    public class UserProfile
    {
        public string userName { get; set; } = "";
        public string id { get; set; } = "";
        public bool isFriend { get; set; }
    }
}

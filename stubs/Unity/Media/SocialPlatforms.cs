// Stand-in for Unity's UnityEngine.SocialPlatforms.Impl: src imports the namespace only; a marker type keeps it present.
namespace UnityEngine.SocialPlatforms.Impl
{
    internal static class NamespaceMarker
    {
    }
}

// Stand-in for Unity UI Extensions' HorizontalScrollSnap: holds the page the scroll view opens on (nothing is drawn).
namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public int StartingScreen;
    }
}

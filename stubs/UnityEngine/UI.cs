// Stand-in for the Unity engine's UI (written for this project, not Unity's code): just the text that the scripts set.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}

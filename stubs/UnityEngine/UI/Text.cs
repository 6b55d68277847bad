// Stand-in for UnityEngine.UI.Text: a UI label that is never drawn, only its text kept.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
    }
}

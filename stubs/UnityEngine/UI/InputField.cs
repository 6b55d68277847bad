// Stand-in for UnityEngine.UI.InputField: a UI text field that is never drawn, only its text kept.
namespace UnityEngine.UI
{
    public class InputField : Behaviour
    {
        public string text { get; set; } = "";
    }
}

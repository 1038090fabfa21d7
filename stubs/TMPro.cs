// Stand-in for TextMesh Pro: its UI text is the engine stand-in's.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Text { }
}

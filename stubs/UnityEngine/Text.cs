// Stand-in for Unity's engine: a UI text that keeps its string; it renders nothing.
namespace UnityEngine.UI;

public class Text : Component
{
    public string text;
}

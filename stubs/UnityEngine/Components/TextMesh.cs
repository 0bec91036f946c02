// Part of the engine's stand-in (UnityEngine): TextMesh, keeping its text and colour.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Color m_Color = Color.white;

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }
}

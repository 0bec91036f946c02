// Part of the engine's stand-in (UnityEngine.UI): the uGUI widgets the scripts name, as data holders
// (nothing is laid out or drawn, so a raycast over the UI finds nothing).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Selectable : UIBehaviour { }

    // Over the default range 0..1.
    public class Slider : Selectable
    {
        [SerializeField] float m_Value;

        public virtual float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Value;

        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        // Nothing is laid out on screen, so no graphic is ever under the pointer.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }
}

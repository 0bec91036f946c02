// Stand-in for NGUI's UICamera: the UI input state of the current event (camera, touch, last touch position), set by the host.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    // One pointer (mouse or finger).
    public class MouseOrTouch
    {
        public Vector2 pos;
    }

    public static Camera currentCamera;
    public static MouseOrTouch currentTouch = new MouseOrTouch();
    public static Vector2 lastTouchPosition = Vector2.zero;
}

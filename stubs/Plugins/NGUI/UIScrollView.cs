// Stand-in for NGUI's UIScrollView: a scrolled area; nothing is laid out or drawn here, so its updates have no work to do.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public void UpdatePosition()
    {
    }

    public void UpdateScrollbars(bool recalculateBounds)
    {
    }
}

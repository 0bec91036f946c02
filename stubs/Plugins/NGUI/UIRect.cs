// Stand-in for NGUI's UIRect: the abstract base of the UI widgets (no member of its own is used).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
}

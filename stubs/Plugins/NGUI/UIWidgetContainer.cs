// Stand-in for NGUI's UIWidgetContainer: the base of the interactive controls (no member of its own is used).
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}

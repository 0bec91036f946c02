// Stand-in for NGUI's UIProgressBar: a 0..1 value (clamped).
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}

// Stand-in for NGUI's UIBasicSprite: the sprite-like widgets' fill amount (clamped to 0..1).
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}

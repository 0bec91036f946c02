// Stand-in for NGUI's UIWidget: a UI element's colour, alpha and size, kept as plain data.
using UnityEngine;

public class UIWidget : UIRect
{
    Color mColor = Color.white;
    int mWidth = 100;
    int mHeight = 100;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    // The alpha is the colour's alpha channel.
    public float alpha
    {
        get { return mColor.a; }
        set { mColor.a = Mathf.Clamp01(value); }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(0, value); }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(0, value); }
    }

    // The widget's size in its own space: width by height.
    public Vector2 localSize
    {
        get { return new Vector2(mWidth, mHeight); }
    }
}

// Stand-in for NGUI's UITexture: a widget that shows a texture, kept as plain data.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    Texture mTexture;

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }
}

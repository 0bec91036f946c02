// Stand-in for NGUI's UISprite: an atlas sprite widget, known here by its sprite name (never null).
public class UISprite : UIBasicSprite
{
    string mSpriteName = "";

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value ?? ""; }
    }
}

// Stand-in for NGUI's UILabel: a text widget; the text is kept as written (markup included), never null.
public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
        Outline,
        Outline8,
    }

    string mText = "";
    Effect mEffectStyle = Effect.None;
    int mMaxLineCount = 0;

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    public Effect effectStyle
    {
        get { return mEffectStyle; }
        set { mEffectStyle = value; }
    }

    // 0 means no limit.
    public int maxLineCount
    {
        get { return mMaxLineCount; }
        set { mMaxLineCount = value < 0 ? 0 : value; }
    }
}

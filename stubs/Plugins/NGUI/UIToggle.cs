// Stand-in for NGUI's UIToggle: a checkbox's on/off value.
public class UIToggle : UIWidgetContainer
{
    bool mValue;

    public bool value
    {
        get { return mValue; }
        set { mValue = value; }
    }
}

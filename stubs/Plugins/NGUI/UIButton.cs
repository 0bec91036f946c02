// Stand-in for NGUI's UIButton: a clickable control; a click (the OnClick message) runs its onClick list while it is enabled.
using System.Collections.Generic;

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    bool mIsEnabled = true;

    // Whether the button takes clicks: switched off it shows the Disabled state.
    public bool isEnabled
    {
        get { return enabled && mIsEnabled; }
        set
        {
            if (mIsEnabled == value)
                return;
            mIsEnabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    // The click message that the UI camera sends to the touched object.
    public void OnClick()
    {
        if (isEnabled)
            EventDelegate.Execute(onClick);
    }
}

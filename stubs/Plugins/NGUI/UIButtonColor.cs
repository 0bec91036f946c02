// Stand-in for NGUI's UIButtonColor: a control's visual state (Normal, Hover, Pressed, Disabled).
public class UIButtonColor : UIWidgetContainer
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    State mState = State.Normal;

    public State state
    {
        get { return mState; }
    }

    // Nothing is drawn here, so the change is immediate either way.
    public virtual void SetState(State state, bool instant)
    {
        mState = state;
    }
}

// Stand-in for NGUI's UIScrollBar: a slider that scrolls a view; nothing is drawn, so ForceUpdate has nothing to redraw.
public class UIScrollBar : UISlider
{
    public void ForceUpdate()
    {
    }
}

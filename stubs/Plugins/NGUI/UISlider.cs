// Stand-in for NGUI's UISlider: a progress bar the user can drag (the value lives in UIProgressBar).
public class UISlider : UIProgressBar
{
}

// Stand-in for NGUI's UISlider: a progress bar the player drags (no input here).
public class UISlider : UIProgressBar
{
}

namespace Rendania.View.UI
{
    /// <summary>
    /// A HUD area that one view at a time may hold: the full screen (popups) or the lower right
    /// corner (building panels).
    /// </summary>
    public enum HUDPart
    {
        Full,
        LowerRight
    }
}

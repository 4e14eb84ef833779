namespace Rendania
{
    /// <summary>
    /// Names an easing curve, so a component can pick one in its serialized fields;
    /// Easing.GetEasingFunc turns it into the function.
    /// </summary>
    public enum EasingFunc
    {
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InSine,
        OutSine,
        InOutSine
    }
}

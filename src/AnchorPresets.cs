namespace Rendania
{
    /// <summary>
    /// A point of a rect's box that anchors, pivots and alignments refer to; FullStrech covers the
    /// whole box.
    /// </summary>
    public enum AnchorPresets
    {
        TopCenter,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottonCenter,
        FullStrech
    }
}

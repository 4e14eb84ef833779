using System;

namespace Rendania.View.HUD
{
    /// <summary>
    /// Default (0) and None are whole modes, compared by equality; Sum, Label and BuyValue are bit
    /// flags that may be combined.
    /// </summary>
    [Flags]
    public enum GoodTooltipMode
    {
        Default = 0,
        None = 1 << 0,
        Sum = 1 << 1,
        Label = 1 << 2,
        BuyValue = 1 << 3
    }
}

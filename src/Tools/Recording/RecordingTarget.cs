using System;

namespace Rendania.Tools.Recording
{
    /// <summary>
    /// Bit flags of what a camera operator can film.
    /// </summary>
    [Flags]
    public enum RecordingTarget
    {
        Building = 1 << 0,
        Villager = 1 << 1
    }
}

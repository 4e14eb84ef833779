using System;

namespace Rendania
{
    /// <summary>
    /// Thrown in place of a cancellation when a task is cut off because the game stopped.
    /// </summary>
    public class GameStoppedException : Exception
    {
    }
}

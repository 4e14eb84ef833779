namespace Rendania.View.HUD
{
    /// <summary>
    /// A UI element's highlight effect.
    /// </summary>
    public interface IHighlight
    {
    }
}

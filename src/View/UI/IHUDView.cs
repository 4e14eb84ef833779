namespace Rendania.View.UI
{
    /// <summary>
    /// A view that holds a HUD part; HUDService hides it when another view takes that part.
    /// </summary>
    public interface IHUDView
    {
        void Hide();
    }
}

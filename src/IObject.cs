namespace Rendania
{
    /// <summary>
    /// An object that is not an MB but reaches the app-wide accessors through IObjectExtensions.
    /// </summary>
    public interface IObject
    {
    }
}

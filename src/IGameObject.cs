namespace Rendania
{
    /// <summary>
    /// An IObject that lives in the game scene.
    /// </summary>
    public interface IGameObject : IObject
    {
    }
}

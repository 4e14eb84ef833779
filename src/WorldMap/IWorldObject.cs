namespace Rendania.WorldMap
{
    /// <summary>
    /// Marks an object of the world map scene; IWorldObjectExtensions reach the world services from it.
    /// </summary>
    public interface IWorldObject
    {
    }
}

namespace Rendania.WorldMap.ConditionsCreator
{
    /// <summary>
    /// Where a custom game modifier comes from: the world map's fields, the daily challenges or the
    /// difficulty levels.
    /// </summary>
    public enum ModifierType
    {
        WorldMap,
        Daily,
        Difficulty
    }
}

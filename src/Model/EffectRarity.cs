namespace Rendania.Model
{
    /// <summary>
    /// Ordered from None up; code compares rarities by this order (Mythic and above get the altar
    /// suffix).
    /// </summary>
    public enum EffectRarity
    {
        None,
        Common,
        Uncommon,
        Rare,
        Epic,
        Legendary,
        Mythic
    }
}

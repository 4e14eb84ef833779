namespace Rendania.View.Popups.Recipes
{
    /// <summary>
    /// What a recipes search matches the good against. Result is 0, the search bar's default.
    /// </summary>
    public enum SearchType
    {
        Result,
        Ingredient
    }
}

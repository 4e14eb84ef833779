namespace Rendania
{
    /// <summary>
    /// The hand (gender) the player picked, stored as an int in the narration state and used as
    /// the index of the pronoun form in texts ("{P:he/she}"). Undefined until a pick is made.
    /// </summary>
    public enum Hand
    {
        Undefined = -1,
        Male = 0,
        Female = 1
    }
}

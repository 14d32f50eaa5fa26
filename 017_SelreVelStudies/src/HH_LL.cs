namespace SelreVel.Studies
{
    /// <summary>
    /// The mark HighestLowest plots on the last bar: its high is the highest, its low the lowest,
    /// or both (the two flags together).
    /// </summary>
    public enum HH_LL
    {
        Highest = 1,
        Lowest = 2,
        HighestLowest = 3,
    }
}

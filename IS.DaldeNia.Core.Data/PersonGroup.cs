namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Groups of persons taking part in an administrative case.
    /// </summary>
    public enum PersonGroup
    {
        Official = 1,
        Individual = 2,
        Companion = 3,
        Lawyer = 4
    }
}

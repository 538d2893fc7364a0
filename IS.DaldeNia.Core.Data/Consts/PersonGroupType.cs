namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    /// <summary>
    /// Groups of persons: all, physical, legal.
    /// </summary>
    public enum PersonGroupType
    {
        Any = 0,
        Physical = 1,
        Legal = 2
    }
}

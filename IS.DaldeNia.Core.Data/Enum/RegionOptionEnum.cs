namespace IS.DaldeNia.Platform.Core.Data.Enum
{
    /// <summary>
    /// Ids of region options (RegionOptionSet) named in the code.
    /// </summary>
    public enum RegionOptionEnum : long
    {
        IsCentralHost = 1
    }
}

namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    /// <summary>
    /// Region options the export reads.
    /// </summary>
    public enum PlatformRegionOptions
    {
        USMTRecordDeletion = 229
    }
}

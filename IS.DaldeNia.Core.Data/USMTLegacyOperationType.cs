namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Operation types of the older register that the export distinguishes.
    /// </summary>
    public enum USMTLegacyOperationType
    {
        ReissueDuplicate = 1
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Status of an export error (USMTErrorSet.Status); 0 and 3 are the open errors.
    /// </summary>
    public enum StatusUSMT
    {
        Deleted = 1,
        Resolved = 2,
        MarkedForSending = 4,
        WithMsh = 5
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Status of a deletion notice (USMTDeletedRecordsSet.Status), as the deleted-records lists filter it.
    /// </summary>
    public enum StatusUSMTDeleted
    {
        NotTransferred = 0,
        Processed = 1,
        MarkedForSending = 2,
        Error = 3,
        Resolved = 6
    }
}

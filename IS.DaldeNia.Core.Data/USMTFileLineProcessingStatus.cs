namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Processing status of a record line in the exchange database; 4 is a rejected record.
    /// </summary>
    public enum USMTFileLineProcessingStatus
    {
        RecordError = 4
    }
}

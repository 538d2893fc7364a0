namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A temporary registration export row as the monitoring lists read it.
    /// </summary>
    public class USMTTempRegView : DomainObject
    {
        public long? TempRegistrationOperation_Id { get; set; }

        public long? CarTimestamp { get; set; }
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A car export row as the monitoring lists read it (USMTReportFederalCarSet with the car's timestamp).
    /// </summary>
    public class USMTCarView : DomainObject
    {
        public long? Car_Id { get; set; }

        public long? CarTimestamp { get; set; }
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A temporary certificate export row as the monitoring lists read it.
    /// </summary>
    public class USMTTempCertificateView : DomainObject
    {
        public long? Operation_Id { get; set; }
    }
}

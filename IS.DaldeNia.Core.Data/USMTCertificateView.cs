namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A certificate export row as the monitoring lists read it.
    /// </summary>
    public class USMTCertificateView : DomainObject
    {
        public long? Operation_Id { get; set; }

        public long? CertificateTimestamp { get; set; }
    }
}

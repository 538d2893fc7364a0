namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTReportFederalCertificateSet : DomainObject
    {
    }
}

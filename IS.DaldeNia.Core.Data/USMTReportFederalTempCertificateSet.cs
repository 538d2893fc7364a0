namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTReportFederalTempCertificateSet : DomainObject
    {
    }
}

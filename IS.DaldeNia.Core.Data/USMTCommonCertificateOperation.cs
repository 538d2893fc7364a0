namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTCommonCertificateOperation : DomainObject
    {
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTReportFederalCarSet : DomainObject
    {
    }
}

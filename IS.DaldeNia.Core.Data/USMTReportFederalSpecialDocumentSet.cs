namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTReportFederalSpecialDocumentSet : DomainObject
    {
    }
}

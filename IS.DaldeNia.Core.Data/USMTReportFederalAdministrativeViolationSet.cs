namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTReportFederalAdministrativeViolationSet : DomainObject
    {
    }
}

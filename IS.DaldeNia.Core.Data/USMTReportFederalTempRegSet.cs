namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTReportFederalTempRegSet : DomainObject
    {
    }
}

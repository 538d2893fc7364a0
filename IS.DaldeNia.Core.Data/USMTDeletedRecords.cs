namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTDeletedRecords : DomainObject
    {
    }
}

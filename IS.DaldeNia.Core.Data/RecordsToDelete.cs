namespace IS.DaldeNia.Platform.Core.Data
{
    public class RecordsToDelete : DomainObject
    {
    }
}

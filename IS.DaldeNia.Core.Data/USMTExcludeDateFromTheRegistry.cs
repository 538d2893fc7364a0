namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTExcludeDateFromTheRegistry : DomainObject
    {
    }
}

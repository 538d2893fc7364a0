namespace IS.DaldeNia.Platform.Core.Data
{
    public class DelegatedRights : DomainObject
    {
    }
}

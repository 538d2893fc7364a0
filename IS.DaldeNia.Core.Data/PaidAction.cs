namespace IS.DaldeNia.Platform.Core.Data
{
    public class PaidAction : DomainObject
    {
    }
}

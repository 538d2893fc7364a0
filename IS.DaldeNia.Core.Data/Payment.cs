namespace IS.DaldeNia.Platform.Core.Data
{
    public class Payment : DomainObject
    {
    }
}

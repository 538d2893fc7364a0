namespace IS.DaldeNia.Platform.Core.Data
{
    public class KnownPayment : DomainObject
    {
    }
}

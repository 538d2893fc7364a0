namespace IS.DaldeNia.Platform.Core.Data
{
    public class UnknownPayment : DomainObject
    {
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    public class PaymentDocument : DomainObject
    {
    }
}

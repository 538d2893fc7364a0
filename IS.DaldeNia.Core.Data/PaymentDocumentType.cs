namespace IS.DaldeNia.Platform.Core.Data
{
    public class PaymentDocumentType : DomainObject
    {
    }
}

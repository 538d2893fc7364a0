namespace IS.DaldeNia.Platform.Core.Data
{
    public class RegionReceiptInvoiceWaybill : DomainObject
    {
    }
}

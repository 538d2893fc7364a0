namespace IS.DaldeNia.Platform.Core.Data
{
    public class InspectorateReceiptInvoiceWaybill : DomainObject
    {
    }
}

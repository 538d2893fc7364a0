namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A block of forms passed to an inspectorate by a waybill.
    /// </summary>
    public class InspectorateSpecialDocumentBlock : DomainObject
    {
        public long? InspectorateReceiptInvoiceWaybill_Id { get; set; }

        public InspectorateReceiptInvoiceWaybill InspectorateReceiptInvoiceWaybill { get; set; }
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A waybill by which blocks of forms come to an inspectorate.
    /// </summary>
    public class InspectorateReceiptInvoiceWaybill : DomainObject
    {
        public long? Inspector_Id { get; set; }

        public Inspector Inspector { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A waybill by which blocks of forms come to the region.
    /// </summary>
    public class RegionReceiptInvoiceWaybill : DomainObject
    {
        public DateTime? OperationDate { get; set; }

        public long? Inspector_Id { get; set; }

        public Inspector Inspector { get; set; }

        public ICollection<SpecialDocumentBlock> SpecialDocumentBlock { get; set; }

        public RegionReceiptInvoiceWaybill()
        {
            SpecialDocumentBlock = new List<SpecialDocumentBlock>();
        }
    }
}

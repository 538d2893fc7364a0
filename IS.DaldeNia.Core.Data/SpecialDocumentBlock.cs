/*
 * Models a block of forms with its series, number range, subtype and the waybill that brought it;
 * the constructor starts both collections as empty lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A block of forms: a series and a range of numbers of one subtype.
    /// </summary>
    public class SpecialDocumentBlock : DomainObject
    {
        /// <summary>
        /// SpecialDocument.SerieNumber puts this value and a space before each form's number, so
        /// series "AB" and number 15 give "AB 15".
        /// </summary>
        public string Serie { get; set; }

        public int StartNumber { get; set; }

        public int EndNumber { get; set; }

        public bool IsCreatedInInspectorate { get; set; }

        public long? Subtype_Id { get; set; }

        public Subtype Subtype { get; set; }

        public long? ReceiptInvoiceWaybill_Id { get; set; }

        public RegionReceiptInvoiceWaybill ReceiptInvoiceWaybill { get; set; }

        public ICollection<SpecialDocument> SpecialDocument { get; set; }

        public ICollection<InspectorateSpecialDocumentBlock> InspectorateSpecialDocumentBlock { get; set; }

        /// <summary>
        /// The subtype of the block.
        /// </summary>
        public Subtype InternalSubtype
        {
            // Returns the same object as Subtype, so it is null whenever Subtype is.
            get { return Subtype; }
        }

        public SpecialDocumentBlock()
        {
            // Empty lists let a new block take forms without a null check.
            SpecialDocument = new List<SpecialDocument>();
            InspectorateSpecialDocumentBlock = new List<InspectorateSpecialDocumentBlock>();
        }
    }
}

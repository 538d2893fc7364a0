/*
 * Holds one flat row of a special document for federal export: type, subtype and state with their
 * IDs, serie and number, supplier, waybill date and transfer status. All value-type properties are
 * nullable.
 */
using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTReportFederalSpecialDocumentSet : DomainObject
    {
        public int? Code { get; set; }

        public int? ConfirmStatus { get; set; }

        public string InspectorName { get; set; }

        public long? Inspectorate_Id { get; set; }

        public DateTime? LastSuccessfulTransferDate { get; set; }

        public string Number { get; set; }

        public DateTime? OperationDate { get; set; }

        public int? RecordEditType { get; set; }

        public string Serie { get; set; }

        public Guid? Session_Id { get; set; }

        public long? SpecialDocumentType_Id { get; set; }

        /// <summary>
        /// The state text and State_Id are set independently, so changing one leaves the other as
        /// it is.
        /// </summary>
        public string State { get; set; }

        public long? State_Id { get; set; }

        public string SubtypeName { get; set; }

        public long? Subtype_Id { get; set; }

        public string SupplierName { get; set; }

        public long? UpdateTimestamp { get; set; }

        public DateTime? UsmtExportDate { get; set; }

        public DateTime? WayBillDate { get; set; }
    }
}

/*
 * Carries one special document export record: its serie, number, type, subtype, state and code,
 * the supplier and waybill date, the operation date and the inspector.
 */
using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the export function dbo.fnUSMTReportFederalSpecialDocument.
    /// </summary>
    public class UsmtFederalSpecialDocumentView
    {
        public int? Code { get; set; }

        /// <summary>
        /// A required key, unlike every other property here, each of which may be null.
        /// </summary>
        public long Id { get; set; }

        public string InspectorName { get; set; }

        public long? Inspectorate_Id { get; set; }

        public string Number { get; set; }

        public DateTime? OperationDate { get; set; }

        public string Serie { get; set; }

        public long? SpecialDocumentType_Id { get; set; }

        /// <summary>
        /// The state text and State_Id are separate, and nothing here keeps them consistent.
        /// </summary>
        public string State { get; set; }

        public long? State_Id { get; set; }

        public string SubtypeName { get; set; }

        public long? Subtype_Id { get; set; }

        public string SupplierName { get; set; }

        public long? UpdateTimestamp { get; set; }

        public DateTime? WayBillDate { get; set; }
    }
}

/*
 * Holds one export error as settable properties on a DomainObject, with an Inspectorate link and a
 * nested enum of statuses whose values come from StatusUSMT.
 */
using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTError : DomainObject
    {
        /// <summary>
        /// Statuses an operator gives an error; 0 and 3 are the open errors the loader writes.
        /// </summary>
        public enum USMTErrorStatus
        {
            /// <summary>
            /// Each member copies a StatusUSMT value, so casting between the two enums keeps the
            /// number.
            /// </summary>
            corrected = StatusUSMT.Deleted,
            resolved = StatusUSMT.Resolved,
            markedForSending = StatusUSMT.MarkedForSending,
            withMsh = StatusUSMT.WithMsh
        }

        public long? RecordId { get; set; }

        public string TableName { get; set; }

        public string PersonName { get; set; }

        public string Data { get; set; }

        public string OperationType { get; set; }

        public DateTime? OperationDate { get; set; }

        public DateTime? UsmtExportDate { get; set; }

        /// <summary>
        /// A plain int?, so compare it with a USMTErrorStatus member cast to int.
        /// </summary>
        public int? Status { get; set; }

        public string ErrorText { get; set; }

        public long? Inspectorate_Id { get; set; }

        public Inspectorate Inspectorate { get; set; }
    }
}

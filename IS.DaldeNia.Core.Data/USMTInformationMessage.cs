/*
 * Holds one exchange message: its IDs, sender and receiver, content, query text and result XML,
 * plus links to event type, inspector, inspectorate and deleted records.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    using System;

    public class USMTInformationMessage : DomainObject
    {
        /// <summary>
        /// MessageId, ParentId, CreatedOn and IsSent cannot be null, so a new instance holds their
        /// type defaults until set, and CreatedOn starts at DateTime.MinValue.
        /// </summary>
        public Guid MessageId { get; set; }
        public Guid ParentId { get; set; }
        public DateTime CreatedOn { get; set; }
        public bool IsSent { get; set; }
        /// <summary>
        /// This ID is set beside TypeEvent, and nothing here keeps the two in step.
        /// </summary>
        public long? EventType_Id { get; set; }
        public EventTypeMessage TypeEvent { get; set; }
        public long? Inspector_Id { get; set; }
        public Inspector Inspector { get; set; }
        public long? Inspectorate_Id { get; set; }
        public Inspectorate Inspectorate { get; set; }
        public string Content { get; set; }
        public string QueryText { get; set; }
        public string ResultXml { get; set; }
        public long? WorkOnLine_Id { get; set; }
        public long? USMTObject_Id { get; set; }
        public string PguId { get; set; }
        public long? USMTDeletedRecords_Id { get; set; }
        public USMTDeletedRecords USMTDeletedRecords { get; set; }

        public string Sender { get; set; }

        public string Receiver { get; set; }

        public int? MessageType { get; set; }

        public int? Status { get; set; }

        public DateTime? ProcessedOn { get; set; }
    }
}

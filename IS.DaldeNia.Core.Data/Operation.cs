using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// An operation of the register on a person, with its charges and forms.
    /// </summary>
    public class Operation : DomainObject
    {
        public DateTime? OperationDate { get; set; }

        public long? Person_Id { get; set; }

        public long? Inspector_Id { get; set; }

        public Inspector Inspector { get; set; }

        public ICollection<PaidAction> PaidAction { get; set; }

        public ICollection<OperationSpecialDocument> OperationSpecialDocument { get; set; }

        /// <summary>
        /// Forms the operation spoils when it is saved; not stored.
        /// </summary>
        public List<SpecialDocument> SpoiledSpecialDocumentList { get; } = new List<SpecialDocument>();

        public Operation()
        {
            PaidAction = new List<PaidAction>();
            OperationSpecialDocument = new List<OperationSpecialDocument>();
        }
    }
}

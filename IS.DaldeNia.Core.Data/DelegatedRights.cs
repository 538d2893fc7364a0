using System;
using System.Collections.Generic;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Rights of an owner inspector handed to recipient inspectors for a period.
    /// </summary>
    public class DelegatedRights : DomainObject
    {
        public DateTime DateBegin { get; set; }

        public DateTime DateEnd { get; set; }

        public long Inspector_Id { get; set; }

        public Inspector Inspector { get; set; }

        public long? InspectorOwner_Id { get; set; }

        public Inspector InspectorOwner { get; set; }

        public ICollection<Inspector> InspectorRecipient { get; set; }
    }
}

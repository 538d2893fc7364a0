/*
 * Notice that a record was removed, with its regional number, extra number, region, date, cause
 * and table name. Status takes StatusUSMTDeleted values, such as 2 for MarkedForSending.
 */
using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    using System;

    public class USMTDeletedRecords : DomainObject
    {
        public long? NumDocRegional { get; set; }

        public string NumDocAdditional { get; set; }

        public int? NumRegion { get; set; }

        public DateTime? DeletionDate { get; set; }

        public string DeletionCause { get; set; }

        public string TableName { get; set; }

        public int? Status { get; set; }
    }
}

using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// When an inspectorate last synchronised.
    /// </summary>
    public class InspectorateSync : DomainObject
    {
        public long Inspectorate_Id { get; set; }

        public DateTime SyncDate { get; set; }
    }
}

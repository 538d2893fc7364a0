using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A person (physical or legal) of the register, numbered per workplace.
    /// </summary>
    public class Person : DomainObject
    {
        public long? Number { get; set; }

        public int Version { get; set; }

        public bool HasNoGostax { get; set; }

        public DateTime? LastDateEdit { get; set; }

        public string FactualAdres { get; set; }

        public long? Inspectorate_Id { get; set; }

        public Inspectorate Inspectorate { get; set; }

        public long? Region_Id { get; set; }

        public Region Region { get; set; }
    }
}

using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A workstation registered under a network number of an inspectorate.
    /// </summary>
    public class NetMachine : DomainObject
    {
        public string MachineName { get; set; }

        public int NetNumber { get; set; }

        public long Inspectorate_Id { get; set; }

        public long Inspector_Id { get; set; }

        public DateTime CheckDate { get; set; }

        public Guid SessionId { get; set; }
    }
}

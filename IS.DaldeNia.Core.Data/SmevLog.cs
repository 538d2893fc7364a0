using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A request sent through SMEV.
    /// </summary>
    public class SmevLog : DomainObject
    {
        public DateTime DateQuery { get; set; }
    }
}

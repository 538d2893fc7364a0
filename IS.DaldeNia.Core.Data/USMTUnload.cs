/*
 * Records one export run: its creation time, an optional inspector and a count per record kind.
 */
using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTUnload : DomainObject
    {
        public DateTime CreationDate { get; set; }

        public long? Inspector_Id { get; set; }

        /// <summary>
        /// The six counts are plain int, so an unset one reads 0 rather than null.
        /// </summary>
        public int NumberFederalAdministrativeViolation { get; set; }

        public int NumberFederalCarSet { get; set; }

        public int NumberFederalCertificate { get; set; }

        public int NumberFederalSpecialDocument { get; set; }

        public int NumberFederalTempCertificate { get; set; }

        public int NumberFederalTempReg { get; set; }
    }
}

/*
 * Holds an inspectorate's identity, print names, head, budget codes and bailiff-service codes. The
 * long constructor copies a positional list of values into these properties, and the empty
 * constructor builds a blank one to fill in.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// An inspectorate of a region; Code 0 is the region's own (zero) inspectorate.
    /// </summary>
    public class Inspectorate : DomainObject
    {
        public byte? RegionCode { get; set; }

        public int? Code { get; set; }

        public string Name { get; set; }

        public string ShortPrintName { get; set; }

        public string SubjectRfGenitivePrintName { get; set; }

        public string AccusativePrintName { get; set; }

        public bool IsUniversal { get; set; }

        public int? CountInspectors { get; set; }

        public string Kid { get; set; }

        public string Kdoc { get; set; }

        public string KBKForAdmViolation { get; set; }

        public string BossName { get; set; }

        public string BossPost { get; set; }

        public string KBKForStateFee { get; set; }

        public string KBKForFee { get; set; }

        public string CodeForFSSP { get; set; }

        public string TerritoryFSSPCode { get; set; }

        /// <summary>
        /// Declaring the long constructor removes the implicit parameterless one, so this keeps
        /// `new Inspectorate()` and object initializers working.
        /// </summary>
        public Inspectorate()
        {
        }

        /// <summary>
        /// An inspectorate as the list of the region's inspectorates sends it. The print name and
        /// the details that list does not carry (the positions it passes as null) are not kept.
        /// </summary>
        public Inspectorate(byte regionCode, int code, string name, string printName, string shortPrintName,
            string subjectRfGenitivePrintName, string accusativePrintName,
            string notSent1, string notSent2, string notSent3, string notSent4, string notSent5, string notSent6,
            bool isUniversal, int? countInspectors, string kid, string kdoc, string kbkForAdmViolation,
            string notSent7, string notSent8, string notSent9, string bossName, string bossPost,
            string kbkForStateFee, string kbkForFee, string codeForFSSP, string territoryFSSPCode)
        {
            // RegionCode and Code are nullable, but here they come from non-nullable parameters,
            // so an inspectorate built this way always has both codes set.
            RegionCode = regionCode;
            Code = code;
            Name = name;
            // Most of these parameters are strings of the same type, so the compiler cannot catch
            // arguments passed in the wrong position. Such a mistake silently stores a value in
            // the wrong property.
            ShortPrintName = shortPrintName;
            SubjectRfGenitivePrintName = subjectRfGenitivePrintName;
            AccusativePrintName = accusativePrintName;
            IsUniversal = isUniversal;
            // countInspectors may be null and is kept as null; it is not turned into zero.
            CountInspectors = countInspectors;
            Kid = kid;
            Kdoc = kdoc;
            KBKForAdmViolation = kbkForAdmViolation;
            BossName = bossName;
            BossPost = bossPost;
            KBKForStateFee = kbkForStateFee;
            KBKForFee = kbkForFee;
            CodeForFSSP = codeForFSSP;
            TerritoryFSSPCode = territoryFSSPCode;
        }
    }
}

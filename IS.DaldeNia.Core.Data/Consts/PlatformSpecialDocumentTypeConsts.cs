/*
 * Fixed ids of the form types, numbered 1 to 14 with no gaps. Each value must keep matching the
 * stored row it stands for.
 */
namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    /// <summary>
    /// Ids of the special document (form) types.
    /// </summary>
    public static class PlatformSpecialDocumentTypeConsts
    {
        public const long Psm = 1;
        public const long Svr = 2;
        public const long Grz = 3;
        public const long Checkup = 4;
        public const long Aggregate = 5;
        public const long MortgageGroup = 6;
        public const long MortgageOneCar = 7;
        public const long Transit = 8;
        /// <summary>
        /// These ids differ from the numbers in SpecialDocumentTypeEnum: its Certificate 1,
        /// TempCertificateIssueOperation 2 and TimeResolution 3 are 9, 11 and 10 here.
        /// </summary>
        public const long Certificate = 9;
        public const long TimeResolution = 10;
        public const long TempCertificateIssueOperation = 11;
        public const long Resolution = 12;
        public const long ProtocolPhysical = 13;
        public const long ProtocolJuridical = 14;
    }
}

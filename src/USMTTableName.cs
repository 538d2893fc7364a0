/*
 * Holds string constants naming the six USMT report kinds; each value equals its field name, e.g.
 * AdmViolation is "AdmViolation".
 */
namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTTableName
    {
        public const string Car = "Car";

        public const string TempReg = "TempReg";
        public const string Certificate = "Certificate";
        public const string TempCertificate = "TempCertificate";
        public const string AdmViolation = "AdmViolation";
        public const string SpecialDocument = "SpecialDocument";
    }
}

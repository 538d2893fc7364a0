/*
 * Pairs a document number with nullable flags that name which kinds of record it concerns.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    public class RecordsToDelete : DomainObject
    {
        public long Numdoc { get; set; }

        public bool? IsCar { get; set; }

        public bool? IsTempRegistration { get; set; }

        public bool? IsAdmViolation { get; set; }

        public bool? IsCertificate { get; set; }

        public bool? IsCertificateTemp { get; set; }

        public bool? IsSpecialDocument { get; set; }
    }
}

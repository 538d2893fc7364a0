/*
 * Flat record of a person's certificate. It holds the name, birth date, address, tax and insurance
 * numbers, identity document, certificate details and category flags.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    using System;

    public class USMTCommonCertificateOperation : DomainObject
    {
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        /// <summary>
        /// Birthday and every other date in this type are non-nullable, so a missing one reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime Birthday { get; set; }
        public string FullAddress { get; set; }
        public string Inn { get; set; }
        public string Snils { get; set; }
        public string DocumentType { get; set; }
        public string DocumentSeries { get; set; }
        public string DocumentNumber { get; set; }
        public DateTime DocumentDate { get; set; }
        public string DocumentAgency { get; set; }
        public string CertificateSeries { get; set; }
        public string CertificateNumber { get; set; }
        public DateTime CertificateDate { get; set; }
        public DateTime CertificateValidity { get; set; }
        public string CertificateAgency { get; set; }
        public string CertificateRegionCode { get; set; }
        public string CertificateRegionName { get; set; }
        /// <summary>
        /// Each category is its own bool, false by default, so any set of categories can be marked.
        /// Nothing here keeps them consistent with each other.
        /// </summary>
        public bool IsOldCategoryA { get; set; }
        public bool IsCategoryA1 { get; set; }
        public bool IsCategoryA2 { get; set; }
        public bool IsCategoryA3 { get; set; }
        public bool IsCategoryA4 { get; set; }
        public bool IsCategoryB { get; set; }
        public bool IsCategoryC { get; set; }
        public bool IsCategoryD { get; set; }
        public bool IsCategoryE { get; set; }
        public bool IsCategoryF { get; set; }
        public string SpecialNotes { get; set; }
    }
}

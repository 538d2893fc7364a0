/*
 * Carries one certificate export record as flat properties: the holder's name, identity document,
 * birth and address details, the certificate's serie and number, the serie, number and issue date
 * held in the ...Before columns, deprivation dates and the issuing inspector. It has no methods
 * and does not derive from DomainObject, and it declares its own non-nullable Id.
 */
using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the export function dbo.fnUSMTReportFederalCertificate.
    /// </summary>
    public class UsmtFederalCertificateView
    {
        public string AI { get; set; }

        public string AII { get; set; }

        public string AIII { get; set; }

        public string AIV { get; set; }

        public string Address { get; set; }

        public string ApartmentNumber { get; set; }

        public string B { get; set; }

        public string BaseDocuments { get; set; }

        public DateTime? BirthDate { get; set; }

        public string BirthPlace { get; set; }

        public string Building { get; set; }

        public string C { get; set; }

        /// <summary>
        /// Citizenship arrives only as a numeric code here, with no text column beside it as in the
        /// car and temporary registration views.
        /// </summary>
        public int? CitizenshipCode { get; set; }

        public string City { get; set; }

        public string CityDistrict { get; set; }

        public string D { get; set; }

        /// <summary>
        /// Deprivation start and end are independent nullable dates, and the IsDeprivation flag
        /// below is not computed from them.
        /// </summary>
        public DateTime? DeprivationActivateDate { get; set; }

        public DateTime? DeprivationEndDate { get; set; }

        public string E { get; set; }

        public DateTime? EndDate { get; set; }

        public string F { get; set; }

        public string Firstname { get; set; }

        public string HouseNumber { get; set; }

        /// <summary>
        /// The only non-nullable property; an unset Id reads 0.
        /// </summary>
        public long Id { get; set; }

        public DateTime? IdentityDocumentIssueDate { get; set; }

        public string IdentityDocumentIssued { get; set; }

        public string IdentityDocumentNumber { get; set; }

        public int? IdentityDocumentTypeCode { get; set; }

        public string IdentityDocumentTypeName { get; set; }

        public string Inn { get; set; }

        public string InspectorName { get; set; }

        public string InspectorateName { get; set; }

        public long? Inspectorate_Id { get; set; }

        /// <summary>
        /// IsDeprivation and IsDisposed are bool?, but IsTemp is int?, so it must be compared with
        /// numbers rather than tested as a flag.
        /// </summary>
        public bool? IsDeprivation { get; set; }

        public bool? IsDisposed { get; set; }

        public int? IsTemp { get; set; }

        public DateTime? IssueDateCertificateBefore { get; set; }

        public string Medical { get; set; }

        public string Middlename { get; set; }

        /// <summary>
        /// Number and NumberText are separate strings, as are NumberCertificateBefore and its Text
        /// twin; nothing here keeps each pair in step.
        /// </summary>
        public string Number { get; set; }

        public string NumberCertificateBefore { get; set; }

        public string NumberCertificateBeforeText { get; set; }

        public string NumberText { get; set; }

        public DateTime? OperationDate { get; set; }

        public long? OperationType_Id { get; set; }

        public long? Person_Id { get; set; }

        public string Region { get; set; }

        public string RegionCode { get; set; }

        public string RegionDistrict { get; set; }

        public string Serie { get; set; }

        public string SerieCertificateBefore { get; set; }

        public string Sex { get; set; }

        public string SpecialNotes { get; set; }

        public string Street { get; set; }

        public string Surname { get; set; }

        public long? UpdateTimestamp { get; set; }

        public string Village { get; set; }

        public string ZipCode { get; set; }
    }
}

/*
 * Carries one temporary registration export record as flat properties: owner identity, address and
 * contacts, the car's make and numbers, the Grz columns and registration dates, checkup, insurance
 * and leasing, and the inspector and inspectorate. Every property is a string or a nullable value
 * type, Id included, so any value may be absent. It has no methods and does not derive from
 * DomainObject.
 */
using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the export function dbo.fnUSMTReportFederalTempReg.
    /// </summary>
    public class UsmtFederalTempRegView
    {
        public string ActivityTypeName { get; set; }

        public string Address { get; set; }

        public string ApartmentNumber { get; set; }

        public DateTime? BirthDate { get; set; }

        public string BirthPlace { get; set; }

        public string Building { get; set; }

        public string CarName { get; set; }

        public DateTime? CheckupDate { get; set; }

        public string CheckupInspectorName { get; set; }

        public string CheckupInspectorPost { get; set; }

        public string CheckupInspectorateName { get; set; }

        public string CheckupNumber { get; set; }

        public string CheckupNumberOfAct { get; set; }

        public long? CheckupOperationType_Id { get; set; }

        public string CheckupResult { get; set; }

        /// <summary>
        /// CheckupResultId lacks the underscore used by other key columns such as
        /// CheckupOperationType_Id, so lookups by the _Id suffix miss it.
        /// </summary>
        public long? CheckupResultId { get; set; }

        public string CheckupSerie { get; set; }

        public string CheckupSpecialMarks { get; set; }

        public string Citizenship { get; set; }

        public int? CitizenshipCode { get; set; }

        public string City { get; set; }

        public string CityDistrict { get; set; }

        public string Color { get; set; }

        public DateTime? DeregistrationDate { get; set; }

        /// <summary>
        /// Only the discarded Svr document appears here, as serie, number, issue date and issuer;
        /// there is no current Svr group as in the car view.
        /// </summary>
        public DateTime? DiscardSvrIssueDate { get; set; }

        public string DiscardSvrIssued { get; set; }

        public string DiscardSvrNumber { get; set; }

        public string DiscardSvrSerie { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// EngineNumber, MainAxleNumber, TransmissionNumber and WorkNumber each have a separate
        /// ...Text string, and nothing here derives one from the other.
        /// </summary>
        public string EngineNumber { get; set; }

        public string EngineNumberText { get; set; }

        public string Firstname { get; set; }

        public string GrzNumber { get; set; }

        /// <summary>
        /// An int?, while RegionCode is a string, so convert before comparing them.
        /// </summary>
        public int? GrzRegion { get; set; }

        public string GrzSerie { get; set; }

        /// <summary>
        /// HasOsago and IsApk are strings, while IsArchive is bool?; only the latter can be tested
        /// directly, and its null is neither true nor false.
        /// </summary>
        public string HasOsago { get; set; }

        public string HouseNumber { get; set; }

        /// <summary>
        /// Nullable here, unlike the Id of the violation, certificate and special document views,
        /// so code that handles these rows together has to allow a null key.
        /// </summary>
        public long? Id { get; set; }

        public DateTime? IdentityDocumentIssueDate { get; set; }

        public string IdentityDocumentIssued { get; set; }

        public string IdentityDocumentNumber { get; set; }

        public int? IdentityDocumentTypeCode { get; set; }

        public string IdentityDocumentTypeName { get; set; }

        public string Inn { get; set; }

        public string InspectorName { get; set; }

        public string Inspectorate { get; set; }

        public string InspectorateCode { get; set; }

        public long? Inspectorate_Id { get; set; }

        public string InsuranceCompanyAddress { get; set; }

        public string InsuranceCompanyName { get; set; }

        public string IsApk { get; set; }

        public bool? IsArchive { get; set; }

        public int? IssueYear { get; set; }

        public string IssuedGrz { get; set; }

        public string Kpp { get; set; }

        /// <summary>
        /// Leasing here is reduced to a contract number plus start and end dates; none of the
        /// leasing company fields of the car view exist on this class.
        /// </summary>
        public string LeasingContractNumber { get; set; }

        public DateTime? LeasingEndDate { get; set; }

        public DateTime? LeasingStartDate { get; set; }

        public string MainAxleNumber { get; set; }

        public string MainAxleNumberText { get; set; }

        public string Mark { get; set; }

        public string MarkGroup1 { get; set; }

        public string MarkGroup2 { get; set; }

        public string MarkGroup3 { get; set; }

        public string MarkGroupName { get; set; }

        public long? MarkGroup_Id { get; set; }

        public string Middlename { get; set; }

        /// <summary>
        /// Stands apart from CheckupDate, and nothing here computes it from the checkup.
        /// </summary>
        public DateTime? NextCheckupDate { get; set; }

        public string NotPresented { get; set; }

        public string NotPresentedDismantling { get; set; }

        public string NotPresentedPreparation { get; set; }

        public string Note { get; set; }

        public string Ogrn { get; set; }

        public DateTime? OperationDate { get; set; }

        public string OperationType { get; set; }

        public long? OperationType_Id { get; set; }

        /// <summary>
        /// Insurance start and end dates are independent nullable columns, with no ordering
        /// enforced.
        /// </summary>
        public DateTime? OsagoEndDate { get; set; }

        public string OsagoNumber { get; set; }

        public string OsagoSerie { get; set; }

        public DateTime? OsagoStartDate { get; set; }

        public string OtherAxleNumbers { get; set; }

        public string PersonGroupName { get; set; }

        public long? PersonGroup_Id { get; set; }

        public string PersonName { get; set; }

        public string PersonNumber { get; set; }

        public string PersonVersion { get; set; }

        public long? Person_Id { get; set; }

        public string PhoneNumber { get; set; }

        public string PhysicalPersonGroup { get; set; }

        public string PhysicalPersonTypeName { get; set; }

        public string Region { get; set; }

        public string RegionCode { get; set; }

        public string RegionDistrict { get; set; }

        public DateTime? RegistrationDate { get; set; }

        public string Sex { get; set; }

        public string Snils { get; set; }

        public string Street { get; set; }

        public string Surname { get; set; }

        public string TransmissionNumber { get; set; }

        public string TransmissionNumberText { get; set; }

        /// <summary>
        /// A nullable 64-bit value, so rows without it must be handled like any other null column.
        /// </summary>
        public long? UpdateTimestamp { get; set; }

        public string Village { get; set; }

        public string WorkNumber { get; set; }

        public string WorkNumberText { get; set; }

        public string ZipCode { get; set; }
    }
}

/*
 * Carries one car's export record as a flat set of properties: owner identity, address and
 * contacts, the car's make, numbers and dimensions, issued and discarded registration documents,
 * checkup, insurance, leasing, mortgage, constraint and deregistration data. Every property is a
 * string or a nullable value type, so any of them can be empty and readers must check before use.
 * The class has no methods and does not derive from DomainObject. Yes/no data is split between
 * bool? properties and string ones, which cannot be read the same way.
 */
using System;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the export function dbo.fnUSMTReportFederalCar.
    /// </summary>
    public class UsmtFederalCarView
    {
        public string ActivityTypeName { get; set; }

        public long? ActivityType_Id { get; set; }

        public string Address { get; set; }

        public string AggregateDocument { get; set; }

        public string ApartmentNumber { get; set; }

        public DateTime? BirthDate { get; set; }

        public string BirthPlace { get; set; }

        public string Building { get; set; }

        public string CarName { get; set; }

        /// <summary>
        /// Nullable, so a row need not reference a car record; unlike the violation, certificate
        /// and special document views, this class has no Id of its own.
        /// </summary>
        public long? Car_Id { get; set; }

        public string Category { get; set; }

        public string Certificate { get; set; }

        public DateTime? CertificateIssueDate { get; set; }

        public string CertificateIssued { get; set; }

        public string CertificateNumber { get; set; }

        public DateTime? ChangeDate { get; set; }

        public string ChangeReason { get; set; }

        public DateTime? CheckupDate { get; set; }

        public string CheckupInspectorName { get; set; }

        public string CheckupInspectorPost { get; set; }

        public string CheckupInspectorateName { get; set; }

        public string CheckupNumber { get; set; }

        public string CheckupNumberOfAct { get; set; }

        public long? CheckupOperationType_Id { get; set; }

        public string CheckupResult { get; set; }

        /// <summary>
        /// Named without the underscore used by the other key columns, so code that matches on the
        /// _Id suffix misses it; it sits beside the CheckupResult text.
        /// </summary>
        public long? CheckupResultId { get; set; }

        public string CheckupSerie { get; set; }

        public string CheckupSerieNumber { get; set; }

        public string CheckupSpecialMarks { get; set; }

        public string Citizenship { get; set; }

        /// <summary>
        /// A numeric code held as int?, kept as a separate column from the Citizenship text.
        /// </summary>
        public int? CitizenshipCode { get; set; }

        public string City { get; set; }

        public string CityDistrict { get; set; }

        public string Color { get; set; }

        public DateTime? ConstraintDate { get; set; }

        public string ConstraintReason { get; set; }

        public DateTime? ConstraintRemovalDate { get; set; }

        public string ConstraintRemovalReason { get; set; }

        public string ConstraintTypeName { get; set; }

        public DateTime? CurrentPsmIssueDate { get; set; }

        public string CurrentPsmIssued { get; set; }

        public string CurrentPsmNumber { get; set; }

        public string CurrentPsmSerie { get; set; }

        public decimal? DateStealing { get; set; }

        public string DepositorNumber { get; set; }

        public string DepositorSerie { get; set; }

        /// <summary>
        /// A combined serie-number string stored beside DepositorSerie and DepositorNumber, just as
        /// CheckupSerieNumber sits beside CheckupSerie and CheckupNumber; the class does not keep
        /// these values in step.
        /// </summary>
        public string DepositorSerieNumber { get; set; }

        public DateTime? DeregistrationDate { get; set; }

        public string DeregistrationReason { get; set; }

        public long? DeregistrationReason_Id { get; set; }

        /// <summary>
        /// Discarded Psm and Svr documents each come as one combined string plus separate serie,
        /// number, issue date and issuer columns; the combined value is not built from the parts
        /// here.
        /// </summary>
        public string DiscardPsm { get; set; }

        public DateTime? DiscardPsmIssueDate { get; set; }

        public string DiscardPsmIssued { get; set; }

        public string DiscardPsmNumber { get; set; }

        public string DiscardPsmSerie { get; set; }

        public string DiscardSvr { get; set; }

        public DateTime? DiscardSvrIssueDate { get; set; }

        public string DiscardSvrIssued { get; set; }

        public string DiscardSvrNumber { get; set; }

        public string DiscardSvrSerie { get; set; }

        public string Email { get; set; }

        public string EngineModel { get; set; }

        public string EngineNumber { get; set; }

        public string EngineNumberText { get; set; }

        /// <summary>
        /// Engine power comes in two separate int? columns, so fractions are dropped, and neither
        /// is derived from the other here.
        /// </summary>
        public int? EnginePowerKW { get; set; }

        public int? EnginePowerLS { get; set; }

        /// <summary>
        /// A decimal?, unlike the whole-number power and size columns, so fractional values are
        /// kept.
        /// </summary>
        public decimal? EngineVolume { get; set; }

        public string Firstname { get; set; }

        public string GetByGRZReason { get; set; }

        public DateTime? GrzIssueDate { get; set; }

        public string GrzNumber { get; set; }

        /// <summary>
        /// A number here, while RegionCode and the other region fields are strings, so convert
        /// before comparing them.
        /// </summary>
        public int? GrzRegion { get; set; }

        public string GrzSerie { get; set; }

        /// <summary>
        /// The Has... and Is... columns typed string (HasCheckup, HasOsago, InUse, IsApk,
        /// IsInLeasing, IsWriteOff) hold text, not bool, so treating one as a flag needs an
        /// explicit comparison against the text the source supplies.
        /// </summary>
        public string HasCheckup { get; set; }

        public string HasOsago { get; set; }

        /// <summary>
        /// Height, Length and Width are int?, whereas Mass and MaxSpeed are decimal?, so only the
        /// latter keep fractional parts.
        /// </summary>
        public int? Height { get; set; }

        public string HouseNumber { get; set; }

        public DateTime? IdentityDocumentIssueDate { get; set; }

        public string IdentityDocumentIssued { get; set; }

        public string IdentityDocumentNumber { get; set; }

        public int? IdentityDocumentTypeCode { get; set; }

        public string IdentityDocumentTypeName { get; set; }

        public string InUse { get; set; }

        public string Inn { get; set; }

        public string InspectorName { get; set; }

        public string Inspectorate { get; set; }

        public string InspectorateCode { get; set; }

        public long? Inspectorate_Id { get; set; }

        public string InsuranceCompanyAddress { get; set; }

        public string InsuranceCompanyName { get; set; }

        /// <summary>
        /// From here the Is... columns are bool? instead; null is a third state apart from false,
        /// so a plain if needs GetValueOrDefault or an explicit comparison.
        /// </summary>
        public bool? IsActiveCarOperation { get; set; }

        public string IsApk { get; set; }

        public bool? IsArchive { get; set; }

        public bool? IsGetByGRZ { get; set; }

        public bool? IsInConstraint { get; set; }

        public string IsInLeasing { get; set; }

        public bool? IsInMortgage { get; set; }

        public bool? IsInStealing { get; set; }

        public bool? IsReregistration { get; set; }

        public bool? IsTempCheckup { get; set; }

        public string IsWriteOff { get; set; }

        public int? IssueYear { get; set; }

        public string IssuedGrz { get; set; }

        public string IssuedPsm { get; set; }

        public string IssuedSvr { get; set; }

        public string Kpp { get; set; }

        public string LeasingCompany { get; set; }

        public string LeasingCompanyAddress { get; set; }

        public string LeasingCompanyInn { get; set; }

        /// <summary>
        /// A bool? here, although the car-level IsApk above is a string, so the two cannot be
        /// compared directly.
        /// </summary>
        public bool? LeasingCompanyIsApk { get; set; }

        public string LeasingCompanyKpp { get; set; }

        public string LeasingCompanyOgrn { get; set; }

        public string LeasingCompanyPhoneNumber { get; set; }

        public string LeasingContractNumber { get; set; }

        public DateTime? LeasingEndDate { get; set; }

        /// <summary>
        /// Another string-typed flag, unlike the bool? IsInMortgage.
        /// </summary>
        public string LeasingIsMortgagee { get; set; }

        public string LeasingNote { get; set; }

        public DateTime? LeasingRemovalDate { get; set; }

        public string LeasingRemovalReason { get; set; }

        /// <summary>
        /// Leasing start, end and removal dates are independent nullable columns, and nothing here
        /// keeps start before end.
        /// </summary>
        public DateTime? LeasingStartDate { get; set; }

        public int? Length { get; set; }

        public string MainAxleNumber { get; set; }

        public string MainAxleNumberText { get; set; }

        public string Mark { get; set; }

        public string MarkGroup1 { get; set; }

        public string MarkGroup2 { get; set; }

        public string MarkGroup3 { get; set; }

        public string MarkGroupName { get; set; }

        public long? MarkGroup_Id { get; set; }

        public long? Mark_Id { get; set; }

        public decimal? Mass { get; set; }

        public decimal? MaxSpeed { get; set; }

        public string Middlename { get; set; }

        public DateTime? MortgageAgreementDate { get; set; }

        public DateTime? MortgageAgreementEndDate { get; set; }

        /// <summary>
        /// A price held as a string, so arithmetic or sorting by value needs parsing first.
        /// </summary>
        public string MortgageAgreementPrice { get; set; }

        public string MortgageContractNumber { get; set; }

        public DateTime? MortgageDate { get; set; }

        public string MortgageInspectorateName { get; set; }

        public DateTime? MortgageRemovalDate { get; set; }

        public string MortgageRemovalReason { get; set; }

        public string MortgageType { get; set; }

        public string MortgageeAddress { get; set; }

        public string MortgageeName { get; set; }

        public string MortgageeSerieNumber { get; set; }

        public string MoverType { get; set; }

        public DateTime? NextCheckupDate { get; set; }

        public string NotPresented { get; set; }

        public string NotPresentedDismantling { get; set; }

        public string NotPresentedPreparation { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// A long?, unlike the string document numbers around it such as PsmNumber and SvrNumber.
        /// </summary>
        public long? Number { get; set; }

        public string Ogrn { get; set; }

        /// <summary>
        /// The operation type arrives both as text and as a key, and the class keeps no link
        /// between the two.
        /// </summary>
        public DateTime? OperationDate { get; set; }

        public string OperationType { get; set; }

        public long? OperationType_Id { get; set; }

        public string OriginFactoryAddress { get; set; }

        public string OriginFactoryName { get; set; }

        public string Osago { get; set; }

        public DateTime? OsagoEndDate { get; set; }

        public string OsagoNote { get; set; }

        public string OsagoNumber { get; set; }

        public string OsagoSerie { get; set; }

        public DateTime? OsagoStartDate { get; set; }

        public string OtherAxleNumbers { get; set; }

        public string OwnershipDocument { get; set; }

        public string PersonGroupName { get; set; }

        public long? PersonGroup_Id { get; set; }

        public string PersonName { get; set; }

        public string PersonNumber { get; set; }

        public string PersonVersion { get; set; }

        public long? Person_Id { get; set; }

        public string PhoneNumber { get; set; }

        public string PhysicalPersonGroup { get; set; }

        public string PhysicalPersonTypeName { get; set; }

        /// <summary>
        /// Current, discarded and issued Psm data live in separate groups (CurrentPsm...,
        /// DiscardPsm..., and PsmSerie with PsmNumber), so code must pick the group it needs; none
        /// of them mirrors another.
        /// </summary>
        public DateTime? PsmIssueDate { get; set; }

        public string PsmNumber { get; set; }

        public string PsmSerie { get; set; }

        public string Region { get; set; }

        public string RegionCode { get; set; }

        public string RegionDistrict { get; set; }

        public DateTime? RegistrationDate { get; set; }

        public long? RegistrationOperation_Id { get; set; }

        public string Sex { get; set; }

        public string Snils { get; set; }

        public string SpecialNotes { get; set; }

        public string Street { get; set; }

        public string SubtypeType { get; set; }

        public string Surname { get; set; }

        public DateTime? SvrIssueDate { get; set; }

        public string SvrNotes { get; set; }

        public string SvrNumber { get; set; }

        public string SvrSerie { get; set; }

        public string TransmissionNumber { get; set; }

        public string TransmissionNumberText { get; set; }

        /// <summary>
        /// TranzitCode and TranzitNumber are int?, while TranzitSerie is a string, so building a
        /// full identifier from them means formatting the two numbers.
        /// </summary>
        public int? TranzitCode { get; set; }

        public DateTime? TranzitIssueDate { get; set; }

        public int? TranzitNumber { get; set; }

        public string TranzitSerie { get; set; }

        /// <summary>
        /// A nullable 64-bit value, like the column of the same name in the other export view
        /// classes, so rows without it must be handled.
        /// </summary>
        public long? UpdateTimestamp { get; set; }

        /// <summary>
        /// VIN and VINText are separate string columns, as are EngineNumber, MainAxleNumber,
        /// TransmissionNumber and WorkNumber with their ...Text twins; nothing here derives one
        /// from the other, so changing one leaves the other as it was.
        /// </summary>
        public string VIN { get; set; }

        public string VINText { get; set; }

        public string Village { get; set; }

        public int? Width { get; set; }

        public string WorkNumber { get; set; }

        public string WorkNumberText { get; set; }

        public string ZipCode { get; set; }
    }
}

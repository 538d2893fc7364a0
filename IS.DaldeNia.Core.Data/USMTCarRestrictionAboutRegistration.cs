/*
 * Flat data holder for a restriction on a car's registration. It carries claim, vehicle, passport,
 * certificate and state plate details, mostly as strings.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    using System;

    public class USMTCarRestrictionAboutRegistration : DomainObject
    {
        public string ClaimAgency { get; set; }
        public string ClaimAgencyOperator { get; set; }
        public string ClaimAgencyRegionCode { get; set; }
        public string ClaimComment { get; set; }
        /// <summary>
        /// Nullable, so an unknown loss date stays null instead of DateTime.MinValue. PassportDate
        /// and CertificateDate follow the same rule.
        /// </summary>
        public DateTime? ClaimLossDate { get; set; }
        public string VehicleType { get; set; }
        public string VehicleTypeDictionary { get; set; }
        public string VehicleModel { get; set; }
        public string VehicleEngineModel { get; set; }
        /// <summary>
        /// The year is nullable. The codes, series and numbers around it are strings, so leading
        /// zeros and letters in them are kept.
        /// </summary>
        public int? VehicleProductionYear { get; set; }
        public string VehicleColor { get; set; }
        public string WorkNumber { get; set; }
        public string VehicleVin { get; set; }
        public string VehicleEngineNumber { get; set; }
        public string VehicleGearboxNumber { get; set; }
        public string VehicleFrontAxleNumber { get; set; }
        public string VehicleRearAxleNumber { get; set; }
        public string PassportStateSymbol { get; set; }
        public string PassportSeries { get; set; }
        public string PassportNumber { get; set; }
        public DateTime? PassportDate { get; set; }
        public string PassportAgency { get; set; }
        public string PassportNotes { get; set; }
        public string CertificateSeries { get; set; }
        public string CertificateNumber { get; set; }
        public DateTime? CertificateDate { get; set; }
        public string CertificateAgency { get; set; }
        public string StatePlateSeries { get; set; }
        public string StatePlateNumber { get; set; }
        public string StatePlateRegionCode { get; set; }
    }
}

/*
 * Flat record of a car's technical inspection for a checkup. It holds inspection, inspection
 * certificate, act and registration certificate data and the inspectorate id.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    using System;

    public class USMTCheckupOperationCar : DomainObject
    {
        public long NumDocRegional { get; set; }
        public string VIN { get; set; }
        public string EngineNumber { get; set; }
        public bool IsPassedTechnicalInspection { get; set; }
        /// <summary>
        /// Every date in this type is non-nullable, so an unset one reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime InspectionDate { get; set; }
        public string InspectionAgency { get; set; }
        public string InspectionRegionCode { get; set; }
        public string InspectionCertificateSeries { get; set; }
        public string InspectionCertificateNumber { get; set; }
        public DateTime InspectionCertificateValidity { get; set; }
        public string InspectionActNumber { get; set; }
        public DateTime InspectionActDate { get; set; }
        public string CertificateSeries { get; set; }
        public string CertificateNumber { get; set; }
        public DateTime CertificateDate { get; set; }
        public string CertificateAgency { get; set; }
        public string Note { get; set; }
        public long Inspectorate_Id { get; set; }
    }
}

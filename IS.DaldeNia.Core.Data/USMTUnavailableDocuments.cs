/*
 * Records one claimed unavailable document: who filed the claim and when the loss happened,
 * followed by the document's own type, state, series, number, region, agency, date and notes.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    using System;

    public class USMTUnavailableDocuments : DomainObject
    {
        public string ClaimAgency { get; set; }
        public string ClaimAgencyOperator { get; set; }
        public string ClaimAgencyRegionCode { get; set; }
        public string ClaimComment { get; set; }
        /// <summary>
        /// Nullable, like DocumentDate, so a row may lack either date.
        /// </summary>
        public DateTime? ClaimLossDate { get; set; }
        public string DocumentSpecialProductType { get; set; }
        public string DocumentStateSymbol { get; set; }
        public string DocumentSeries { get; set; }
        public string DocumentNumber { get; set; }
        public string DocumentRegionCode { get; set; }
        public string DocumentAgency { get; set; }
        public DateTime? DocumentDate { get; set; }
        public string DocumentNotes { get; set; }
    }
}

/*
 * Holds one claim on special document blanks: who claimed and when the loss occurred, plus the
 * blanks' type, state, series, region, and start and end numbers.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    using System;

    public class USMTWrittenOrStealingSpecialDocument : DomainObject
    {
        public string ClaimAgency { get; set; }
        public string ClaimAgencyOperator { get; set; }
        public string ClaimAgencyRegionCode { get; set; }
        public string ClaimComment { get; set; }
        public DateTime? ClaimLossDate { get; set; }
        public string BlankSpecialProductType { get; set; }
        public string BlankStateSymbol { get; set; }
        public string BlankSeries { get; set; }
        /// <summary>
        /// Both bounds are strings, so comparing them orders text, not numbers.
        /// </summary>
        public string BlankNumberStart { get; set; }
        public string BlankNumberEnd { get; set; }
        public string BlankRegionCode { get; set; }
    }
}

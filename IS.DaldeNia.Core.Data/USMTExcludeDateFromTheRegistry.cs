/*
 * Holds one registry exclusion claim as settable properties; Type is the one value-type field that
 * cannot be null, so a new instance reads as Type 0.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    using System;

    public class USMTExcludeDateFromTheRegistry : DomainObject
    {
        public int Type { get; set; }
        public int? ClaimNumber { get; set; }
        public string ClaimAgency { get; set; }
        public string ClaimAgencyOperator { get; set; }
        public string ClaimAgencyRegionCode { get; set; }
        public string ClaimComment { get; set; }
        public DateTime? ClaimFoundDate { get; set; }
        public string ClaimFoundWhom { get; set; }
        public string ClaimStatus { get; set; }
        /// <summary>
        /// The bounds are strings, so comparing them orders text: "9" sorts after "10".
        /// </summary>
        public string BlankNumberStart { get; set; }
        public string BlankNumberEnd { get; set; }
    }
}

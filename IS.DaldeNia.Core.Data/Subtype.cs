namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A subtype of forms, of one form type.
    /// </summary>
    public class Subtype : DomainObject
    {
        /// <summary>
        /// Ids of the resolution subtypes.
        /// </summary>
        public const long Resolution = 1;

        public const long ResolutionOnOffence = 2;

        public long? SpecialDocumentType_Id { get; set; }

        public SpecialDocumentType SpecialDocumentType { get; set; }
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A subtype of forms, of one form type.
    /// </summary>
    public class Subtype : DomainObject
    {
        public long? SpecialDocumentType_Id { get; set; }

        public SpecialDocumentType SpecialDocumentType { get; set; }
    }
}

/*
 * Links one operation to one form and also names a form type. Operation and SpecialDocument each
 * keep a collection of these link rows.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A form bound to an operation.
    /// </summary>
    public class OperationSpecialDocument : DomainObject
    {
        public long? Operation_Id { get; set; }

        public Operation Operation { get; set; }

        public long? SpecialDocument_Id { get; set; }

        public SpecialDocument SpecialDocument { get; set; }

        public long? SpecialDocumentType_Id { get; set; }

        public SpecialDocumentType SpecialDocumentType { get; set; }
    }
}

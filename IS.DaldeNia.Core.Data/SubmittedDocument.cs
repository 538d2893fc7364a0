namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A document a person submitted for an operation.
    /// </summary>
    public class SubmittedDocument : DomainObject
    {
        public long? Operation_Id { get; set; }

        public Operation Operation { get; set; }
    }
}

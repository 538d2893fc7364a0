namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A special document export row as the monitoring lists read it.
    /// </summary>
    public class USMTSpecialDocumentView : DomainObject
    {
        public long? SpecialDocumentSet_Id { get; set; }

        public long? SpecialDocumentTimestamp { get; set; }
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// An exported record whose source is gone, as the deleted-records lists read it.
    /// </summary>
    public class USMTDeletedRecordsView : DomainObject
    {
        public long? NumDocRegional { get; set; }

        public string NumDocAdditional { get; set; }

        public string TableName { get; set; }
    }
}

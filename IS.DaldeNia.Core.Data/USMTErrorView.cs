namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the view vwUSMTError: an export error with its record.
    /// </summary>
    public class USMTErrorView : DomainObject
    {
        public long? RecordId { get; set; }

        public string TableName { get; set; }

        public long? Operation_Id { get; set; }
    }
}

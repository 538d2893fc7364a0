namespace IS.DaldeNia.Platform.Core.Data.Domain
{
    /// <summary>
    /// Column settings an inspector saved for a table of a controller.
    /// </summary>
    public class TableSavedParamColums : DomainObject
    {
        public string ControllerName { get; set; }

        public long Inspector_Id { get; set; }

        public Inspector Inspector { get; set; }
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the view vwInspector.
    /// </summary>
    public class InspectorView : DomainObject
    {
        public string Login { get; set; }

        public long? Inspectorate_Id { get; set; }
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A user of the register: an inspector of an inspectorate.
    /// </summary>
    public class Inspector : DomainObject
    {
        public string Login { get; set; }

        public bool? IsAllowAlwaysCreateOperation { get; set; }

        public long? Inspectorate_Id { get; set; }

        public Inspectorate Inspectorate { get; set; }






        public string FullName { get; set; }
    }
}

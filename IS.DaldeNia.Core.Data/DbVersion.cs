namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// The one row of dbo.DbVersionSet: which region, inspectorate and workplace the database serves, and its version.
    /// </summary>
    public class DbVersion : DomainObject
    {
        public byte? RegionCode { get; set; }

        public int? InspectorateCode { get; set; }

        public int? WorkplaceCode { get; set; }

        public int? Version { get; set; }

        public string UsmtVersion { get; set; }
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A region of the country by its code.
    /// </summary>
    public class Region : DomainObject
    {
        public int Code { get; set; }

        public string Name { get; set; }

        public bool? IsActive { get; set; }
    }
}

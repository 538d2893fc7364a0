namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// An administrative violation export row as the monitoring lists read it.
    /// </summary>
    public class USMTAdministrativeViolationView : DomainObject
    {
        public long? AdministrativeViolation_Id { get; set; }

        public long? ViolationTimestamp { get; set; }
    }
}

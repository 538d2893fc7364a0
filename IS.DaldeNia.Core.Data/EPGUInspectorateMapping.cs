namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// The inspectorate code the state services portal uses for an inspectorate.
    /// </summary>
    public class EPGUInspectorateMapping : DomainObject
    {
        public int InspectorateCode { get; set; }

        public long Inspectorate_Id { get; set; }

        public Inspectorate Inspectorate { get; set; }

        public bool DoNotReceiveNotification { get; set; }
    }
}

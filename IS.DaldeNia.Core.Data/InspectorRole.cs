namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A role held by an inspector.
    /// </summary>
    public class InspectorRole : DomainObject
    {
        public long Inspector_Id { get; set; }

        public Inspector Inspector { get; set; }

        public long Role_Id { get; set; }

        public Role Role { get; set; }
    }
}

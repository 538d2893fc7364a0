namespace IS.DaldeNia.Platform.Core.Data
{
    public class InspectorRole : DomainObject
    {
        public Inspector Inspector { get; set; }
        public Role Role { get; set; }
    }
}

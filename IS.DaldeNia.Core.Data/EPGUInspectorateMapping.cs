namespace IS.DaldeNia.Platform.Core.Data
{
    public class EPGUInspectorateMapping : DomainObject
    {
    }
}

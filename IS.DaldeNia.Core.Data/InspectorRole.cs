namespace IS.DaldeNia.Platform.Core.Data
{
    public class InspectorRole : DomainObject
    {
    }
}

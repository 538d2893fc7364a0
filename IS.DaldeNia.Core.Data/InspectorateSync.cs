namespace IS.DaldeNia.Platform.Core.Data
{
    public class InspectorateSync : DomainObject
    {
    }
}

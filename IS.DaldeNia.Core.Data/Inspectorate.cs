namespace IS.DaldeNia.Platform.Core.Data
{
    public class Inspectorate : DomainObject
    {
    }
}

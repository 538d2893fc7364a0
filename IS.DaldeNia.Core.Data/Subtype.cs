namespace IS.DaldeNia.Platform.Core.Data
{
    public class Subtype : DomainObject
    {
    }
}

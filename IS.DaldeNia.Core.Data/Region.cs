namespace IS.DaldeNia.Platform.Core.Data
{
    public class Region : DomainObject
    {
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    public class RegionOption : DomainObject
    {
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    public class Role : DomainObject
    {
    }
}

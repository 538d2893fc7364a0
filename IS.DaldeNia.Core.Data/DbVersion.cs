namespace IS.DaldeNia.Platform.Core.Data
{
    public class DbVersion : DomainObject
    {
    }
}

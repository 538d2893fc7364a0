namespace IS.DaldeNia.Platform.Core.Data
{
    public class Person : DomainObject
    {
    }
}

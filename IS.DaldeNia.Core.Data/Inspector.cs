namespace IS.DaldeNia.Platform.Core.Data
{
    public class Inspector : DomainObject
    {
    }
}

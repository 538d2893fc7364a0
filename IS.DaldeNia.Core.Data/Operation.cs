namespace IS.DaldeNia.Platform.Core.Data
{
    public class Operation : DomainObject
    {
    }
}

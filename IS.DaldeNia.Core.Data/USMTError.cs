namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTError : DomainObject
    {
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    public class KBK : DomainObject
    {
    }
}

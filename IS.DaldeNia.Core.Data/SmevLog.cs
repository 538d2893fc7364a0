namespace IS.DaldeNia.Platform.Core.Data
{
    public class SmevLog : DomainObject
    {
    }
}

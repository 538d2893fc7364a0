namespace IS.DaldeNia.Platform.Core.Data
{
    public class LogSelect : DomainObject
    {
    }
}

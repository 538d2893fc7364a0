namespace IS.DaldeNia.Platform.Core.Data
{
    public class Notification : DomainObject
    {
    }
}

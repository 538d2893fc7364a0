namespace IS.DaldeNia.Platform.Core.Data
{
    public class EventTypeMessage : DomainObject
    {
    }
}

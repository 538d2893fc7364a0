/*
 * An event type row: its inherited Id plus a Type text.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    public class EventTypeMessage : DomainObject
    {
        public string Type { get; set; }
    }
}

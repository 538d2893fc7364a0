/*
 * An activity type row, carrying nothing beyond the Id it inherits from DomainObject.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    public class ActivityType : DomainObject
    {
    }
}

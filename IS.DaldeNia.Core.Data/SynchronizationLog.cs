/*
 * Empty domain type that adds no members beyond those of DomainObject.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    public class SynchronizationLog : DomainObject
    {
    }
}

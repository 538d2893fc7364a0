/*
 * Empty domain type that declares no members of its own.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    public class SynchronizationLogType : DomainObject
    {
    }
}

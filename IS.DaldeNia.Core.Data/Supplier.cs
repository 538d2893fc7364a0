/*
 * Empty domain type that adds no members of its own to DomainObject.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    public class Supplier : DomainObject
    {
    }
}

/*
 * Empty domain type with no members beyond those it inherits.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTCarDeregistrationOperation : DomainObject
    {
    }
}

/*
 * Declares a DomainObject subtype that adds no members of its own.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTDictionaryCarName : DomainObject
    {
    }
}

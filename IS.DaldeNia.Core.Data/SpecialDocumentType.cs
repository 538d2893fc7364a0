/*
 * Empty domain type that declares nothing beyond its base.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    public class SpecialDocumentType : DomainObject
    {
    }
}

/*
 * Empty domain type that adds nothing beyond what DomainObject provides.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    public class OperationSpecialDocumentPurpose : DomainObject
    {
    }
}

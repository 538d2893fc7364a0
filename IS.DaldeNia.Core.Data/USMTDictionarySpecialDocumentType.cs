/*
 * Declares a DomainObject subtype whose only own member is a Name string.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTDictionarySpecialDocumentType : DomainObject
    {
        public string Name { get; set; }
    }
}

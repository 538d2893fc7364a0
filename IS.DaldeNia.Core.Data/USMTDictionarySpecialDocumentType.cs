namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTDictionarySpecialDocumentType : DomainObject
    {
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    public class SpecialDocumentBlock : DomainObject
    {
    }
}

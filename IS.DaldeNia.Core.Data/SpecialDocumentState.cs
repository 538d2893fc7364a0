namespace IS.DaldeNia.Platform.Core.Data
{
    public class SpecialDocumentState : DomainObject
    {
    }
}

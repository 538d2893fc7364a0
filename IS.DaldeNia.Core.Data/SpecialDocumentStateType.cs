namespace IS.DaldeNia.Platform.Core.Data
{
    public class SpecialDocumentStateType : DomainObject
    {
    }
}

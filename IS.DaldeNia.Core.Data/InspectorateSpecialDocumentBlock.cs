namespace IS.DaldeNia.Platform.Core.Data
{
    public class InspectorateSpecialDocumentBlock : DomainObject
    {
    }
}

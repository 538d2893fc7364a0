namespace IS.DaldeNia.Platform.Core.Data
{
    public class USMTUnavailableDocuments : DomainObject
    {
    }
}

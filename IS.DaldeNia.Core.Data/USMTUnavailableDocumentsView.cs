namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the view vwUSMTUnavailableDocuments.
    /// </summary>
    public class USMTUnavailableDocumentsView : DomainObject
    {
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the view vwUSMTWrittenOrStealingSpecialDocument.
    /// </summary>
    public class USMTWrittenOrStealingSpecialDocumentView : DomainObject
    {
    }
}

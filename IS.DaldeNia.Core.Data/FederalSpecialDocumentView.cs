namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the report function dbo.fnReportFederalSpecialDocument.
    /// </summary>
    public class FederalSpecialDocumentView
    {
    }
}

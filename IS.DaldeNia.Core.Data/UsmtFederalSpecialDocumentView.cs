namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the export function dbo.fnUSMTReportFederalSpecialDocument.
    /// </summary>
    public class UsmtFederalSpecialDocumentView
    {
    }
}

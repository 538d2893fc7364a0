namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the export function dbo.fnUSMTReportFederalAdministrativeViolation.
    /// </summary>
    public class UsmtFederalAdministrativeViolationView
    {
    }
}

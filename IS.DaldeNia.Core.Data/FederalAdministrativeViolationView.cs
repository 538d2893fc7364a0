namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the report function dbo.fnReportFederalAdministrativeViolation.
    /// </summary>
    public class FederalAdministrativeViolationView
    {
    }
}

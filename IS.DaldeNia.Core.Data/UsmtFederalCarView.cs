namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the export function dbo.fnUSMTReportFederalCar.
    /// </summary>
    public class UsmtFederalCarView
    {
    }
}

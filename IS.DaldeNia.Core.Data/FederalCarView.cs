namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the report function dbo.fnReportFederalCar.
    /// </summary>
    public class FederalCarView
    {
    }
}

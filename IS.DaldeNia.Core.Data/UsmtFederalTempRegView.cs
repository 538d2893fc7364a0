namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the export function dbo.fnUSMTReportFederalTempReg.
    /// </summary>
    public class UsmtFederalTempRegView
    {
    }
}

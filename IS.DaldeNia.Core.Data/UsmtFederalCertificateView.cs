namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the export function dbo.fnUSMTReportFederalCertificate.
    /// </summary>
    public class UsmtFederalCertificateView
    {
    }
}

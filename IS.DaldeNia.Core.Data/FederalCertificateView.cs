namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A row of the report function dbo.fnReportFederalCertificate.
    /// </summary>
    public class FederalCertificateView
    {
    }
}

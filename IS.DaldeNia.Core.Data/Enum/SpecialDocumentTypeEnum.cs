namespace IS.DaldeNia.Platform.Core.Data.Enum
{
    /// <summary>
    /// Form kinds that SpecialDocumentPlatformDAO maps to PlatformSpecialDocumentTypeConsts.
    /// </summary>
    public enum SpecialDocumentTypeEnum
    {
        Certificate = 1,
        TempCertificateIssueOperation = 2,
        TimeResolution = 3
    }
}

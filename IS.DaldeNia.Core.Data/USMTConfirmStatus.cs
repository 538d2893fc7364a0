namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Confirmation status of an exported record (ConfirmStatus): 0 new, 3 confirmed, 4 rejected.
    /// </summary>
    public enum USMTConfirmStatus
    {
        New = 0,
        Confirmed = 3,
        Error = 4
    }
}

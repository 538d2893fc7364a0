namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Confirmation status of an exported certificate (ConfirmStatus): 0 new, 3 confirmed, 4 transfer error.
    /// </summary>
    public enum USMTRecordConfirmStatus
    {
        NewRecord = 0,
        IsConfirm = 3,
        TransferError = 4
    }
}

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Confirmation status values of an exported special document (ConfirmStatus).
    /// </summary>
    public static class USMT_CONFIRM_STATUS
    {
        public const int NEW = 0;
        public const int OK = 3;
        public const int ERROR = 4;
    }
}

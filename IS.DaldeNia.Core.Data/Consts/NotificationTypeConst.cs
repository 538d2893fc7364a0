namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    /// <summary>
    /// Ids of the notification types: 1 important, 2 not important.
    /// </summary>
    public static class NotificationTypeConst
    {
        public const long NotificationImportant = 1;
    }
}

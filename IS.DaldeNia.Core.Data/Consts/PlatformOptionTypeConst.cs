namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    /// <summary>
    /// Ids of the option types the library reads by name.
    /// </summary>
    public static class PlatformOptionTypeConst
    {
        public const long IsFiasClassifier = 1;
    }
}

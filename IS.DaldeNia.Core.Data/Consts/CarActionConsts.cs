namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    /// <summary>
    /// Car operation types the export tells apart.
    /// </summary>
    public static class CarActionConsts
    {
        public const int DOC_OLD_RETURN_ID = 1;
    }
}

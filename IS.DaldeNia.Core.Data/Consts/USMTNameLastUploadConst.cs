namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    /// <summary>
    /// Who made the last upload (region option 229).
    /// </summary>
    public static class USMTNameLastUploadConst
    {
        public const string Loader = "Loader";
    }
}

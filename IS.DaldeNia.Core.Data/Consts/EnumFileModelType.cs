namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    /// <summary>
    /// Where the SMEV file service keeps a file.
    /// </summary>
    public enum EnumFileModelType
    {
        DirectoryStorege
    }
}

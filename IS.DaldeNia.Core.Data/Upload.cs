namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A running upload task of a user's session.
    /// </summary>
    public class Upload
    {
    }
}

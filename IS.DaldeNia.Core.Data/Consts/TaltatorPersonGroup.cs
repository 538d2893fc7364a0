namespace IS.DaldeNia.Platform.Core.Data.Consts
{
    /// <summary>
    /// Owner groups of the register: FL is a natural person.
    /// </summary>
    public enum TaltatorPersonGroup
    {
        FL = 1
    }
}

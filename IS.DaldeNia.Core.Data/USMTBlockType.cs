namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Block types of the federal exchange; the block type is also the exported id's prefix.
    /// </summary>
    public enum USMTBlockType
    {
        SPECIAL_DOCUMENT = 6
    }
}

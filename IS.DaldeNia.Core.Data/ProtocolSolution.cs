namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// Decisions on a protocol of an administrative violation.
    /// </summary>
    public enum ProtocolSolution
    {
        StandardSolution = 1
    }
}

namespace IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>
    /// Kind of a total: Simple counts rows, Complex sums a column.
    /// </summary>
    public enum SummaryType
    {
        Simple,
        Complex,
        Count = Simple,
        COUNT = Simple,
        SUM = Complex
    }
}

namespace IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>
    /// A total asked for by a request: the column and how it is totalled.
    /// </summary>
    public class SummaryQueryParam
    {
        public string Name { get; set; }

        public SummaryType SummaryType { get; set; }

        public SummaryQueryParam()
        {
        }

        public SummaryQueryParam(string name, SummaryType summaryType)
        {
            Name = name;
            SummaryType = summaryType;
        }
    }
}

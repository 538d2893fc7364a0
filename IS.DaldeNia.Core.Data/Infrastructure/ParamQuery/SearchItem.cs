namespace IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>
    /// One column filter of a request: the value searched and its value type ("date" for a date
    /// without time).
    /// </summary>
    public class SearchItem
    {
        public string Value { get; set; }

        public string type { get; set; }
    }
}

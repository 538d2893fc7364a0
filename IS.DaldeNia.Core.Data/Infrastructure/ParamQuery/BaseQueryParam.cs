using System.Collections.Generic;

namespace IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>
    /// Paging, sorting, filtering and totals of a register request. search and searchType are JSON
    /// objects keyed by column name.
    /// </summary>
    public class BaseQueryParam
    {
        public int? start { get; set; }

        public int? limit { get; set; }

        public string sort { get; set; }

        public string sortDefault { get; set; }

        public string search { get; set; }

        public string searchType { get; set; }

        public List<SummaryQueryParam> summary { get; set; }

        public bool isOnlyId { get; set; }

        public IDictionary<string, SearchItem> GetSearchDictionary()
        {
            return BaseQueryParamDeserialize.GetSearchDictionary(this);
        }

        public IDictionary<string, string> GetSearchTypeDictionary()
        {
            return BaseQueryParamDeserialize.GetSearchTypeDictionary(this);
        }
    }
}

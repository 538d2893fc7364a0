/*
 * Turns a request's search and searchType JSON texts into dictionaries keyed by column name; both
 * go through one generic helper. A null param throws when its text is read.
 */
using System.Collections.Generic;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.DaldeNia.Platform.Core.Data.Infrastructure
{
    /// <summary>
    /// Reads the JSON filters of a request; an empty request gives an empty dictionary.
    /// </summary>
    public static class BaseQueryParamDeserialize
    {
        public static IDictionary<string, SearchItem> GetSearchDictionary(BaseQueryParam param)
        {
            return Deserialize<SearchItem>(param.search);
        }

        public static IDictionary<string, string> GetSearchTypeDictionary(BaseQueryParam param)
        {
            return Deserialize<string>(param.searchType);
        }

        /// <summary>
        /// Null, empty or blank text gives an empty dictionary, so callers can look up keys without
        /// a null check. Malformed JSON throws from JsonConvert. For searchType
        /// {"Login":"contains"} the result holds one entry, Login mapped to contains.
        /// </summary>
        private static IDictionary<string, TValue> Deserialize<TValue>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return new Dictionary<string, TValue>();
            }
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, TValue>>(json);
        }
    }
}

/*
 * Passes the parameter's search and search-type dictionaries to WhereDynamic, then its sort value
 * and the default to OrderDynamic, and returns the result as a list.
 */
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common.Infrastructure
{
    public static class LinqQueryParamDeserialize
    {
        public static List<T> GetSearchAndSort<T>(this IEnumerable<T> list, BaseQueryParam param, string defaultSort) where T : DomainObject
        {
            return list.WhereDynamic(param.GetSearchDictionary(), param.GetSearchTypeDictionary()).OrderDynamic(param.sort, defaultSort).ToList();
        }
    }
}

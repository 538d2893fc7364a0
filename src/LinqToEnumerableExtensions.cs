/*
 * Applies sorting and filtering given as strings to in-memory sequences. It builds expression
 * trees at runtime, compiles them and calls Enumerable.OrderBy, OrderByDescending or Where. Both
 * paths walk dotted property paths such as "Owner.Name" one step at a time and guard each
 * intermediate object with a not-null test. A missing navigation value therefore gives a default
 * sort key or a failed match rather than an exception. Filter entries are combined with AND, and
 * each picks a comparison, substring or equality test from the property type and its filter type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common.LinqDinamic;
using System.ComponentModel;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public static class LinqToEnumerableExtensions
    {
        /// <summary>
        /// A blank sort string or one containing "undefined" falls back to defaultSortString. If
        /// that is empty too, the list is returned unsorted. Example: "Name:true" becomes
        /// OrderByDescending(x =&gt; x.Name).
        /// </summary>
        public static IEnumerable<T> OrderDynamic<T>(this IEnumerable<T> list, string sortString, string defaultSortString) where T : class
        {
            if ((string.IsNullOrWhiteSpace(sortString) || sortString.IndexOf("undefined") != -1) && string.IsNullOrEmpty(defaultSortString))
            {
                return list;
            }

            var method = string.Empty;

            var columnDescendingPair = GetColumnDescendingPair(sortString, defaultSortString);

            if (columnDescendingPair.Value)
            {
                method = "OrderByDescending";
            }
            else
            {
                method = "OrderBy";
            }

            Type keyType;
            var sortExpression = GetSortExpression<T>(columnDescendingPair.Key, out keyType);
            var sourceParameterExpr = Expression.Parameter(typeof(IEnumerable<T>), "list");
            // The key type is only known at runtime, so the call to Enumerable is built as list =>
            // OrderBy<T, keyType>(list, keySelector) and compiled on every call.
            var orderByExpr = Expression.Lambda<Func<IEnumerable<T>, IEnumerable<T>>>(
                Expression.Call(typeof(Enumerable), method, new Type[] { typeof(T), keyType }, sourceParameterExpr, sortExpression),
                new ParameterExpression[] { sourceParameterExpr });
            return orderByExpr.Compile()(list);
        }

        /// <summary>
        /// The part after ':' must be exactly "true" for descending order. For example, "Date:true"
        /// gives ("Date", true), while "Date" or "Date: true" gives ("Date", false).
        /// </summary>
        private static KeyValuePair<string, bool> GetColumnDescendingPair(string sortString, string defaultSortString)
        {
            string sortBy;

            if (!string.IsNullOrWhiteSpace(sortString) && sortString.IndexOf("undefined") == -1)
            {
                sortBy = sortString;
            }
            else
            {
                sortBy = defaultSortString;
            }

            var arrayColumns = sortBy.Split(':');

            return new KeyValuePair<string, bool>(arrayColumns[0].Trim(), arrayColumns.Count() > 1 && arrayColumns[1] == "true");
        }

        /// <summary>
        /// Produces x =&gt; guards ? x.A.B : default. For "Owner.Name", body becomes x.Owner, the
        /// guard becomes true &amp;&amp; x.Owner != null, and the key type is string. An unknown
        /// property name makes GetProperty return null, so the following PropertyType access
        /// throws.
        /// </summary>
        private static Expression GetSortExpression<T>(string propertyName, out Type keyType) where T : class
        {
            var type = typeof(T);
            var param = Expression.Parameter(type, "x");
            var propertyNames = propertyName.Split(new char[] { '.' });
            Expression body = param;
            Expression predicateBody = Expression.Equal(Expression.Constant(true), Expression.Constant(true));
            var prop = type.GetProperty(propertyNames[0]);
            var propertyType = prop.PropertyType;
            for (int i = 1; i < propertyNames.Length; i++)
            {
                body = Expression.Property(body, propertyNames[i - 1]);
                prop = propertyType.GetProperty(propertyNames[i]);
                propertyType = prop.PropertyType;
                predicateBody = Expression.AndAlso(predicateBody, Expression.NotEqual(body, Expression.Constant(null)));
            }
            Expression propExpr = Expression.MakeMemberAccess(body, prop);

            object defaultValue;
            if (propertyType.Name == "String")
            {
                defaultValue = "";
            }
            else if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                defaultValue = MakeNullableDefault(propertyType);
                predicateBody = Expression.AndAlso(predicateBody, Expression.Property(propExpr, "HasValue"));
                propExpr = Expression.Property(propExpr, "Value");
                propertyType = Nullable.GetUnderlyingType(propertyType);
            }
            else if (propertyType.IsValueType)
            {
                defaultValue = MakeValueTypeDefault(propertyType);
            }
            else
            {
                defaultValue = null;
            }
            predicateBody = Expression.Condition(predicateBody, propExpr, Expression.Constant(defaultValue));
            var lambdaType = typeof(Func<,>).MakeGenericType(type, propertyType);
            keyType = propertyType;
            return Expression.Lambda(lambdaType, predicateBody, param);
        }

        /// <summary>
        /// Produces default(type) for a type known only at runtime by closing a generic MakeDefault
        /// over it through reflection and invoking it.
        /// </summary>
        private static object MakeValueTypeDefault(Type type)
        {
            return typeof(LinqToQueryableExtensions)
                .GetMethod("MakeDefault", BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(type)
                .Invoke(null, new object[0]);
        }

        private static T1 MakeDefault<T1>()
        {
            return default(T1);
        }

        private static object MakeNullableDefault(Type t)
        {
            return MakeValueTypeDefault(Nullable.GetUnderlyingType(t));
        }

        /// <summary>
        /// A null or empty searchBy returns the list unfiltered. The seed expression true == true
        /// lets every entry be joined with AndAlso.
        /// </summary>
        public static IEnumerable<T> WhereDynamic<T>(this IEnumerable<T> list, IDictionary<string, SearchItem> searchBy,
            IDictionary<string, string> searchByType) where T : class
        {
            if (searchBy == null || searchBy.Count == 0)
            {
                return list;
            }

            var method = "Where";
            var type = typeof(T);
            var param = Expression.Parameter(type, "x");
            Expression expression = Expression.Equal(Expression.Constant(true), Expression.Constant(true));

            foreach (var prop in searchBy)
            {
                    var propertyNames = prop.Key.Split(new char[] { '.' });
                    var value = prop.Value.Value;

                    // When the key is absent, SingleOrDefault returns a default pair whose Key is
                    // null, which the check below relies on.
                    var typeTableFilter = searchByType.SingleOrDefault(x => x.Key == prop.Key);
                    var searchType = TypeTableFilterConsts.CONTAINS; //если отсутствует разметка для фильтра то по умолчанию фильтруется CONTAINS

                    if (typeTableFilter.Key != null)
                    {
                        searchType = typeTableFilter.Value;
                    }

                    Expression body = param;
                    var propertyInfo = type.GetProperty(propertyNames[0]);
                    var propertyType = propertyInfo.PropertyType;
                    Expression predicateBody = Expression.Equal(Expression.Constant(true), Expression.Constant(true));
                    for (int i = 1; i < propertyNames.Length; i++)
                    {
                        body = Expression.Property(body, propertyNames[i - 1]);
                        propertyInfo = propertyType.GetProperty(propertyNames[i]);
                        propertyType = propertyInfo.PropertyType;
                        predicateBody = Expression.AndAlso(predicateBody, Expression.NotEqual(body, Expression.Constant(null)));
                    }
                    Expression propExpr = Expression.Property(body, propertyInfo);


                    if (propertyType != typeof(bool) && propertyType != typeof(DateTime) && propertyType != typeof(bool?) && propertyType != typeof(DateTime?))
                    {
                        double val;
                        var isDouble = Double.TryParse(value, out val);
                        // A value counts as comparable when it parses as a double for a non-string
                        // property, or when the filter type is EMPTY or NOT_EMPTY. Example: an int
                        // property with OVER and "5" converts 5 and uses the comparison. With
                        // "abc" instead, it falls back to ToString().Contains("abc").
                        var isComparable = (propertyType != typeof(string) && isDouble) || searchType.Equals(TypeTableFilterConsts.EMPTY, StringComparison.OrdinalIgnoreCase) || searchType.Equals(TypeTableFilterConsts.NOT_EMPTY, StringComparison.OrdinalIgnoreCase);
                        if ((searchType.Equals(TypeTableFilterConsts.OVER, StringComparison.OrdinalIgnoreCase) ||
                            searchType.Equals(TypeTableFilterConsts.OVER_OR_EQUALS, StringComparison.OrdinalIgnoreCase) ||
                            searchType.Equals(TypeTableFilterConsts.LESS, StringComparison.OrdinalIgnoreCase) ||
                            searchType.Equals(TypeTableFilterConsts.LESS_OR_EQUALS, StringComparison.OrdinalIgnoreCase) ||
                            searchType.Equals(TypeTableFilterConsts.EQUALS, StringComparison.OrdinalIgnoreCase) ||
                            searchType.Equals(TypeTableFilterConsts.EMPTY, StringComparison.OrdinalIgnoreCase) ||
                            searchType.Equals(TypeTableFilterConsts.NOT_EMPTY, StringComparison.OrdinalIgnoreCase))
                            && isComparable)
                        {
                            var convertedValue = TypeDescriptor.GetConverter(propertyType).ConvertFromString(value);

                            propExpr = Expression.Equal(LinqDinamicExpressionCreator.MyGreaterOrLessThan(propertyType, propExpr, Expression.Constant(convertedValue), searchType, param, prop.Key), Expression.Constant(true));
                        }
                        else if (propertyType.Name != "String")
                        {
                            if (propertyType.FullName.IndexOf("System.DateTime") > -1)
                            {
                                expression = Expression.AndAlso(expression, Expression.Property(propExpr, "HasValue"));
                                propExpr = Expression.Property(propExpr, "Value");
                                var isTimeSearch = prop.Value.type.Equals("datetime");
                                propExpr = Expression.Call(propExpr, "ToString", null, Expression.Constant(isTimeSearch ? "dd.MM.yyyy HH:mm:ss" : "dd.MM.yyyy"));
                            }
                            else
                            {
                                propExpr = Expression.Call(propExpr, "ToString", null, null);
                            }
                            propExpr = Expression.Call(propExpr, "Contains", null, Expression.Constant(value));
                        }
                        else
                        {
                            // Strings get a null guard and are upper-cased on both sides, so "abc"
                            // matches "xABCy".
                            predicateBody = Expression.AndAlso(predicateBody, Expression.NotEqual(propExpr, Expression.Constant(null)));
                            propExpr = Expression.Call(propExpr, "ToUpper", null, null);
                            value = value.ToUpper();
                            propExpr = Expression.Call(propExpr, "Contains", null, Expression.Constant(value));
                        }
                    }
                    else if (propertyType.Name == "Boolean")
                    {
                        // bool.Parse accepts only "true" or "false" in any letter case and throws
                        // on anything else.
                        bool boolValue = bool.Parse(value);
                        propExpr = Expression.Equal(propExpr, Expression.Constant(boolValue));
                    }
                    else
                    {
                        // DateTime and nullable types reach this branch, including bool?, whose
                        // Name is not "Boolean". A nullable without a value fails the match.
                        // Otherwise its current-culture ToString() text is upper-cased and
                        // searched for the upper-cased value.
                        Expression nullExpr = Expression.Constant(true);
                        if (Nullable.GetUnderlyingType(propertyType) != null)
                        {
                            nullExpr = Expression.Property(propExpr, "HasValue");
                            propExpr = Expression.Property(propExpr, "Value");
                        }

                        propExpr = Expression.Call(propExpr, "ToString", null, null);
                        propExpr = Expression.Call(propExpr, "ToUpper", null, null);
                        propExpr = Expression.Call(propExpr, typeof(string).GetMethod("Contains", new[] { typeof(string) }), Expression.Constant(value.ToUpper()));
                        propExpr = Expression.AndAlso(nullExpr, propExpr);
                    }
                    // Path guards run before the test, so AndAlso short-circuits before a null
                    // intermediate is dereferenced.
                    predicateBody = Expression.AndAlso(predicateBody, propExpr);
                    expression = Expression.AndAlso(expression, predicateBody);
            }
            var lambdaBoolType = typeof(Func<,>).MakeGenericType(type, typeof(bool));
            var predicate = Expression.Lambda(lambdaBoolType, expression, param);
            var sourceParameterExpr = Expression.Parameter(typeof(IEnumerable<T>), "list");
            var orderByExpr = Expression.Lambda<Func<IEnumerable<T>, IEnumerable<T>>>(
                Expression.Call(typeof(Enumerable), method, new Type[] { typeof(T) }, sourceParameterExpr, predicate),
                new ParameterExpression[] { sourceParameterExpr });
            // The predicate is compiled again on every call and applied lazily through
            // Enumerable.Where.
            return orderByExpr.Compile()(list);
        }

    }
}

/*
 * Builds SQL WHERE-clause fragments and ORDER BY text for the properties of a domain type T from
 * JSON filter input. The constructor records attribute-marked date-time and date properties, and
 * GetSearchString adds the remaining DateTime and Boolean properties to the date and boolean
 * lists. It then parses the JSON search and search-type maps, optionally renames their keys, and
 * appends " AND " plus a condition from GetTypeFromDictionary and GetTypeSearch for each accepted
 * column. GetSortString checks a "column:flag" pair against T's property names. IsDate and
 * IsBoolean read lists that GetSearchString fills, so GetTypeSearch depends on that call having
 * run first.
 */
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Common.Attributes;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace IS.DaldeNia.Platform.DAL.Common.Infrastructure
{
   public class BuildSearchConditionString<T> where T : DomainObject, new()
    {
        /// <summary>
        /// Property names treated as date-only; filled from the attribute in the constructor and
        /// extended in GetSearchString with unmarked DateTime properties.
        /// </summary>
        protected List<string> _dateColumns = new List<string>();
        /// <summary>
        /// Property names treated as date plus time; filled only from DateTimeColumnFilterAttribute
        /// and used to keep those properties out of the date-only list.
        /// </summary>
        private List<string> _dateTimeColumns = new List<string>();

        /// <summary>
        /// Empty until GetSearchString adds every Boolean property of T, so IsBoolean returns false
        /// before that call.
        /// </summary>
        protected List<string> _booleanColumns = new List<string>();

        public BuildSearchConditionString()
        {
            // The date-time list is filled before the date list, so the later DateTime scan in
            // GetSearchString can exclude names already marked as date-time.
            CheckAttribute checkAttribute = new CheckAttribute();
            AddColumnToDateTimeColumnsList(checkAttribute);
            AddColumnToDateColumnsList(checkAttribute);
        }

        #region Type add column

        protected void AddColumnToDateColumnsList(CheckAttribute checkAttribute)
        {
            // Takes the names of the properties of a fresh T that CheckAttribute returns for
            // DateColumnFilterAttribute.
            PropertyInfo[] propertyInfos = checkAttribute.GetFieldsByIsAttribute(new T(), new DateColumnFilterAttribute());
            _dateColumns.AddRange(propertyInfos.Select(x => x.Name));
        }

        protected void AddColumnToDateTimeColumnsList(CheckAttribute checkAttribute)
        {
            PropertyInfo[] propertyInfos = checkAttribute.GetFieldsByIsAttribute(new T(), new DateTimeColumnFilterAttribute());
            _dateTimeColumns.AddRange(propertyInfos.Select(x => x.Name));
        }

        #endregion

        #region Type check

        /// <summary>
        /// Является ли переденное наименование колонки, колонкой с типом Дата
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        protected bool IsDate(string columnName)
        {
            if (_dateColumns.Contains(columnName))
                return true;

            return false;
        }

        /// <summary>
        /// Является ли переденное наименование колонки, колонкой с типом ДатаВремя
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        protected bool IsDateTime(string columnName)
        {
            if (_dateTimeColumns.Contains(columnName))
                return true;
            return false;
        }

        /// <summary>
        /// Является ли переденное наименование колонки, колонкой с типом Boolean
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        protected bool IsBoolean(string columnName)
        {
            if (_booleanColumns.Contains(columnName))
                return true;
            return false;
        }

        #endregion
        public string GetSearchString(string searchBy,string searchByType, Dictionary<string,string> replaceKey = null)
        {
            var query = "";

            T entity = new T();
            // Matches on the type's full name, so nullable DateTime properties are included as
            // well; those already in the date-time list are skipped and the rest are treated as
            // date-only.
            var listDateTime = entity.GetType().GetProperties().Where(x => x.MemberType == MemberTypes.Property && x.PropertyType.FullName.IndexOf("System.DateTime") > -1).ToList().Where(x => !_dateTimeColumns.Any(y => y == x.Name)).ToList();
            _dateColumns.AddRange(listDateTime.Select(x => x.Name).ToList());

            var listBoolean = entity.GetType().GetProperties().Where(x => x.MemberType == MemberTypes.Property && x.PropertyType.FullName.IndexOf("System.Boolean") > -1).ToList();
            _booleanColumns.AddRange(listBoolean.Select(x => x.Name).ToList());

            // Columns marked with PadleftSearchAttribute are later compared as zero-padded
            // six-character text.
            var listPadleftColumns = entity.GetType().GetProperties().Where(x => x.MemberType == MemberTypes.Property && Attribute.IsDefined(x, typeof(PadleftSearchAttribute))).Select(x => x.Name).ToList();

            // Lookup is case-insensitive, and replacement target names are added so renamed keys
            // still pass the column check.
            var columnNames = GetColumnNames();
            if (replaceKey != null)
            {
                columnNames.UnionWith(replaceKey.Values.Where(x => x != null));
            }

            if (!string.IsNullOrWhiteSpace(searchBy))
            {
                Dictionary<string, SearchItem> searchDic = null;
                try
                {
                     // Malformed search JSON leaves searchDic null, and the method then returns an
                     // empty string.
                     searchDic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, SearchItem>>(searchBy);
                }
                catch { }

                if (searchDic != null)
                {
                    Dictionary<string, string> searchTypeDic = new Dictionary<string, string>();
                    if (!string.IsNullOrWhiteSpace(searchByType))
                    {
                        try
                        {
                            // Unlike the search map, a malformed search-type map raises an
                            // exception.
                            searchTypeDic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(searchByType);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Ошибка получения типов фильтрации." + ex.GetFullMessage());
                        }
                    }
                    
                    if (replaceKey != null)
                    {
                        // Both maps are renamed the same way so each value keeps its filter type.
                        searchDic = ReplaceKeyInDictionary(replaceKey, searchDic);
                        searchTypeDic = ReplaceKeyInDictionary(replaceKey, searchTypeDic);
                    }

                    
                    //Поиск по нескольким полям
                    foreach (var item in searchDic)
                    {
                        // A key must be a known column and have a non-blank value, unless its
                        // filter type is EMPTY or NOT_EMPTY, which need no value.
                        if (!string.IsNullOrWhiteSpace(item.Key) && columnNames.Contains(item.Key) && (!string.IsNullOrWhiteSpace(item.Value.Value) || IsTypeNotAllowValue(item.Key, searchTypeDic)))
                        {
                            //Тип поля строка и тип ДатаВремя
                            if (IsDateTime(item.Key))
                            {

                                // Each branch appends the same call; the per-kind SQL is chosen
                                // inside GetTypeSearch.
                                query += string.Format(" AND {0}", GetTypeFromDictionary(searchTypeDic, item.Key, item.Value.Value, item.Value.type, listDateTime, listPadleftColumns));
                            }
                            else if (IsDate(item.Key) && listDateTime.FirstOrDefault(x => x.Name == item.Key) != null)
                            {
                                query += string.Format(" AND {0}", GetTypeFromDictionary(searchTypeDic, item.Key, item.Value.Value, item.Value.type, listDateTime, listPadleftColumns));
                            }
                            //Тип поля True или False
                            else if (IsBoolean(item.Key))
                            {
                                query += $" AND {GetTypeFromDictionary(searchTypeDic, item.Key, item.Value.Value, item.Value.type, listDateTime, listPadleftColumns)}";
                            }
                            //Тип поля строка
                            else
                            {
                                query += $" AND {GetTypeFromDictionary(searchTypeDic, item.Key, item.Value.Value, item.Value.type, listDateTime, listPadleftColumns)}";
                            }
                        }
                    }
                }
            }
            // Result is empty or a series of " AND condition" pieces, ready to follow an existing
            // WHERE predicate.
            return query;
        }

        /// <summary>
        /// Changes searchDic in place and returns it; moving a key onto a name already present
        /// throws, as Dictionary.Add does for duplicates.
        /// </summary>
        public Dictionary<string, TValue> ReplaceKeyInDictionary<TValue>(Dictionary<string, string> replaceKey, Dictionary<string, TValue> searchDic)
        {
            if (replaceKey != null && searchDic != null)
            {
                foreach (var replace in replaceKey)
                {
                    var obj = searchDic.FirstOrDefault(x => x.Key == replace.Key);
                    // A default KeyValuePair has a null Key, which marks that the key was not
                    // found.
                    if (obj.Key != null)
                    {
                        searchDic.Remove(replace.Key);
                        searchDic.Add(replace.Value, obj.Value);
                    }
                }
            }
            return searchDic;
        }

        private HashSet<string> GetColumnNames()
        {
            return new HashSet<string>(typeof(T).GetProperties().Select(x => x.Name), StringComparer.OrdinalIgnoreCase);
        }

        private bool IsTypeNotAllowValue(string key, Dictionary<string, string> searchTypeDic)
        {
            // True when the field's filter type is EMPTY or NOT_EMPTY; the key match here is
            // case-sensitive.
            return searchTypeDic.Where(x => x.Key == key && IsAllowValueType(x.Value)).Any();
        }

        private bool IsAllowValueType(string value)
        {
            return new List<string>() { TypeTableFilterConsts.NOT_EMPTY, TypeTableFilterConsts.EMPTY}.Any(x => x == value);
        }

        #region Get only query string and replace type string

        /// <summary>
        /// When the field has no entry in the search-type map, the filter type defaults to
        /// CONTAINS.
        /// </summary>
        protected  string GetTypeFromDictionary(Dictionary<string, string> dic, string nameField, string value,string type, List<PropertyInfo> listDateTime, List<string> listPadleftColumns)
        {
            var data = dic.FirstOrDefault(x => x.Key == nameField);

            if (data.Key != null)
            {
                return GetTypeSearch(data.Value, value, type, nameField, listDateTime , listPadleftColumns);
            }

            return GetTypeSearch(TypeTableFilterConsts.CONTAINS, value, type, nameField, listDateTime, listPadleftColumns);
        }

        private bool IsDateOrDateTime(string nameField)
        { 
            return IsDateTime(nameField) || IsDate(nameField);
        }

        protected string GetTypeSearch(string type, string value, string valueType, string nameField, List<PropertyInfo> listDateTime, List<string> listPadleftColumns)
        {
            if (value != null)
            {
                // Single quotes are doubled so the value stays inside the SQL string literals
                // built below.
                value = value.Replace("'", "''");
            }

            string columnType;
            if(listPadleftColumns.Contains(nameField))
            {
                // Pads the value to six characters with leading zeros, so a stored 42 is compared
                // as '000042'.
                columnType = $"right('000000'+convert(varchar(6), {nameField}), 6)";
            }
            else
            {
                columnType= $"CAST({nameField} as varchar(MAX))";
            }
           
            // Stays true unless a date or date-time column is given the "date" value type, which
            // switches comparisons to the date part only.
            bool isDateTimeType = true;
            string dateType = "date";

            // Date-only columns default to the "date" value type, so isDateTimeType becomes false
            // for them.
            if (IsDate(nameField) && string.IsNullOrWhiteSpace(valueType))
            {
                valueType = dateType;
            }

            if (valueType != null)
            {
                if (IsDateTime(nameField) || IsDate(nameField))
                {
                    isDateTimeType = !valueType.Equals(dateType);
                }
            }

            var query = string.Format("{1} like '%{0}%'", value, columnType);
           
            // With no filter type, the result is always the plain LIKE match.
            if (string.IsNullOrWhiteSpace(type))
            {
                return query;
            }

            // SQL Server style 104 gives dd.mm.yyyy and style 108 gives hh:mi:ss, so the text
            // matches a ru-RU date with optional time.
            string cancatName = isDateTimeType ? $"CONVERT(VARCHAR(10), {nameField}, 104) + ' ' + CONVERT(VARCHAR(8), {nameField}, 108)" : $"CONVERT(VARCHAR(10), {nameField}, 104)";

            DateTime dateResult = new DateTime();
            // Only values longer than six characters are tried as dates, so a six-character input
            // such as "1.1.20" is never parsed.
            bool isDateTime = !string.IsNullOrWhiteSpace(value) && value.Length > 6 ? DateTime.TryParse(value, CultureInfo.GetCultureInfo("ru-RU"), DateTimeStyles.None, out dateResult) : false;


            // Non-date columns always enter; date columns enter only with a parsed value or an
            // EMPTY or NOT_EMPTY filter type.
            if (!IsDateOrDateTime(nameField) ||
                IsDateOrDateTime(nameField) & isDateTime ||
                (IsDateOrDateTime(nameField) && (type.Equals(TypeTableFilterConsts.EMPTY, StringComparison.OrdinalIgnoreCase) ||
                                                 type.Equals(TypeTableFilterConsts.NOT_EMPTY, StringComparison.OrdinalIgnoreCase))))
            {


                // For date-only comparisons the parsed value becomes eight digits in yyyyMMdd
                // form, a layout SQL Server reads as a date.
                if (isDateTime && !type.Equals(TypeTableFilterConsts.CONTAINS, StringComparison.OrdinalIgnoreCase) && !isDateTimeType)
                {
                    value = $"{dateResult:yyyyMMdd}";
                }

                // A date-time column compared by date only is cast to date, so time parts do not
                // affect the range test.
                string rangeName = IsDateTime(nameField) ? (isDateTimeType ? nameField : $"CAST({nameField} as date)") : nameField;
                // Full date-time comparisons use an ISO 8601 string with seconds; every other case
                // uses the prepared value.
                string rangeValue = IsDateOrDateTime(nameField) && isDateTime && isDateTimeType ? dateResult.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) : value;

            // Range operators are skipped for Boolean columns, which are handled further down.
            if (!IsBoolean(nameField) && type.Equals(TypeTableFilterConsts.OVER, StringComparison.OrdinalIgnoreCase))
            {
                    return $"{rangeName} > '{rangeValue}'";
            }
            if (!IsBoolean(nameField) && type.Equals(TypeTableFilterConsts.LESS, StringComparison.OrdinalIgnoreCase))
            {
                    return $"{rangeName} < '{rangeValue}'";
            }
            if (!IsBoolean(nameField) && type.Equals(TypeTableFilterConsts.LESS_OR_EQUALS, StringComparison.OrdinalIgnoreCase))
            {
                    return $"{rangeName} <= '{rangeValue}'";
            }
            if (!IsBoolean(nameField) && type.Equals(TypeTableFilterConsts.OVER_OR_EQUALS, StringComparison.OrdinalIgnoreCase))
            {
                    return $"{rangeName} >= '{rangeValue}'";
            }
            if (!IsBoolean(nameField) && type.Equals(TypeTableFilterConsts.EQUALS, StringComparison.OrdinalIgnoreCase))
            {
                    // Date-time columns compare the formatted date-time text, date columns the raw
                    // column, and other columns the varchar or padded form.
                    return $"{(IsDateOrDateTime(nameField) ? (IsDateTime(nameField) ? cancatName : nameField) : columnType)} = '{value}'";
            }
           
            // For ordinary columns EMPTY treats NULL and an empty string alike through ISNULL.
            if (!IsBoolean(nameField) && !IsDateOrDateTime(nameField) && type.Equals(TypeTableFilterConsts.EMPTY, StringComparison.OrdinalIgnoreCase))
            {
                    return $"ISNULL({(IsDateOrDateTime(nameField) ? (IsDateTime(nameField) ? cancatName : nameField) : nameField)},'') = ''";
            }
            if (!IsBoolean(nameField) && !IsDateOrDateTime(nameField) && type.Equals(TypeTableFilterConsts.NOT_EMPTY, StringComparison.OrdinalIgnoreCase))
            {
                    return $"ISNULL({(IsDateTime(nameField) ? cancatName : nameField)},'') <> ''";
            }

                // Boolean columns and date EMPTY or NOT_EMPTY filters use IS NULL checks; a
                // Boolean value of "true" or "false" maps to 1 or 0.
                if (IsBoolean(nameField) || (IsDateOrDateTime(nameField) && (type.Equals(TypeTableFilterConsts.EMPTY, StringComparison.OrdinalIgnoreCase) ||
                                                 type.Equals(TypeTableFilterConsts.NOT_EMPTY, StringComparison.OrdinalIgnoreCase))))
                {
                    if (type.Equals(TypeTableFilterConsts.EMPTY, StringComparison.OrdinalIgnoreCase))
                    {
                        return $"{nameField} IS NULL";
                    }
                    if (type.Equals(TypeTableFilterConsts.NOT_EMPTY, StringComparison.OrdinalIgnoreCase))
                    {
                        return $"{nameField} IS NOT NULL";
                    }

                    if (value == "true")
                    {
                        return $"{nameField} = 1";
                    }
                    else if (value == "false")
                    {
                        return $"{nameField} = 0";
                    }
                }
            }

            // CONTAINS or an unparsed value falls back to matching the formatted text of date
            // columns, or to the LIKE query from above.
            if (type.Equals(TypeTableFilterConsts.CONTAINS, StringComparison.OrdinalIgnoreCase) || !isDateTime)
            {
                if (IsDateTime(nameField))
                {
                    return $"{cancatName} like '%{value}%'";
                }
                if (IsDate(nameField) && listDateTime.FirstOrDefault(x => x.Name == nameField) != null)
                {
                    // A date column found in the DateTime scan is cast to date and rendered in
                    // style 104 before the LIKE match.
                    return $"Cast(CONVERT (varchar(10),CAST({nameField} as Date), 104) as varchar) like '%{value}%'";
                }
               return query;
            }

            return query;
        }

        #endregion
        /// <summary>
        /// "Name:true" gives "Name DESC" and any other second part gives ASC; an unknown column or
        /// "undefined" returns defaultSort unchanged.
        /// </summary>
        public string GetSortString(string sortBy, string defaultSort = "Id")
        {
            string q = "";
            if (!string.IsNullOrWhiteSpace(sortBy) && sortBy.IndexOf("undefined") == -1)
            {
                string[] column = sortBy.Split(':');
                // The column check is case-insensitive, but the name is written exactly as the
                // caller passed it.
                if (column.Count() > 0 && GetColumnNames().Contains(column[0]))
                {
                    q = column[0] + " " + (column.Count() > 1 && column[1] == "true" ? "DESC" : "ASC");
                }
            }
            if (string.IsNullOrWhiteSpace(q))
            {
                q = defaultSort;
            }
            return q;
        }
    }

}

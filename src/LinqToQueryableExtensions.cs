/*
 * Builds LINQ expression trees at run time so that a queryable of domain objects can be sorted,
 * filtered and summed by property paths given as text, such as "Owner.Name". OrderDynamic and
 * SumDynamic share GetSortExpression, which turns a dotted path into a lambda that walks each
 * step, guards every intermediate reference against null and falls back to a default value when
 * the path is broken. WhereDynamic walks paths on its own, builds one condition per search entry,
 * and joins them with AndAlso. It calls BuildContainsExpression for substring matches on values
 * that are not strings. OrderDynamic, WhereDynamic and the Sum branch of SumDynamic wrap the
 * Queryable call in a lambda over the list, compile it and invoke it, so the result is still a
 * query the provider translates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common.LinqDinamic;
using Core=IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
  public static class LinqToQueryableExtensions
  {
    /// <summary>
    /// Sorts by "Column" or "Column:true", where ":true" means descending. defaultSortString is
    /// used when sortString is blank or contains "undefined". For example, "Name:true" gives
    /// OrderByDescending(x =&gt; x.Name), while "Name" or "Name:false" gives OrderBy. If neither
    /// string is usable, the list comes back unchanged.
    /// </summary>
    public static IQueryable<T> OrderDynamic<T>(this IQueryable<T> list, string sortString, string defaultSortString) where T : Core.Data.DomainObject
    {
      // This is the same test GetColumnDescendingPair uses to pick its string, so whichever string
      // it splits is known here not to be blank.
      if ((!string.IsNullOrWhiteSpace(sortString) && sortString.IndexOf("undefined") == -1) || !string.IsNullOrWhiteSpace(defaultSortString))
      {
        string orderMethodName;
        KeyValuePair<string, bool> kvPair = GetColumnDescendingPair(sortString, defaultSortString);
        if (kvPair.Value)
          orderMethodName = "OrderByDescending";
        else
          orderMethodName = "OrderBy";

        Type keyType;
        // keyType receives the non-nullable type of the last property on the path, which fills the
        // TKey argument of OrderBy or OrderByDescending.
        Expression propertyWithConditionsVisibility = GetSortExpression<T>(kvPair.Key, out keyType); //x.Name

        // Calling the generic Queryable method through Expression.Call lets a key type found only
        // at run time fill its type argument. Compiling and invoking the wrapper just applies that
        // call to list.
        var parameter = Expression.Parameter(typeof(IQueryable<T>), "list");
        //выражение передаваемое в list.OrderBy()
        var selector = Expression.Call(
            typeof(Queryable),
            orderMethodName,
            new[] { typeof(T), keyType }, // Необходимо указать типы обобщенного метода.
            parameter, propertyWithConditionsVisibility);    // Параметры метода расширения.
                                                             //компиляция и выполнение выражения
        return Expression.Lambda<Func<IQueryable<T>, IQueryable<T>>>(selector, parameter)
            .Compile()
            .Invoke(list);
      }
      return list;
    }

    /// <summary>
    /// Keeps the rows that match every entry of searchBy. Each key is a property path and
    /// SearchItem.Value is the search text. searchByType may give a comparison kind for the same
    /// key, otherwise CONTAINS applies. A null or empty searchBy returns the list unchanged. When
    /// searchBy has entries, searchByType must not be null, because SingleOrDefault is called on
    /// it.
    /// </summary>
    public static IQueryable<T> WhereDynamic<T>(this IQueryable<T> list, IDictionary<string, SearchItem> searchBy, IDictionary<string, string> searchByType) where T : Core.Data.DomainObject
    {
      if (searchBy != null && searchBy.Count > 0)
      {
        var whereMethodName = "Where";
        Type t = typeof(T);
        ParameterExpression parameterX = Expression.Parameter(t, "x");

        // A constant true seed gives the first AndAlso a left operand, and it leaves the result
        // unchanged.
        Expression expressionBeginFinal = Expression.Equal(Expression.Constant(true), Expression.Constant(true));

        foreach (var prop in searchBy)
        {
          // A missing key yields the default pair, whose Key is null; that is how the fallback to
          // CONTAINS is detected.
          KeyValuePair<string, string> keyValueType = searchByType.SingleOrDefault(x => x.Key == prop.Key);
          string typeCondition = TypeTableFilterConsts.CONTAINS;
          if (keyValueType.Key != null)
            typeCondition = keyValueType.Value;
          // For "Owner.Address.City", the loop adds x.Owner != null and x.Owner.Address != null to
          // expressionBegin. It stops with propertyName at x.Owner.Address and propInfo at City.
          // The first segment must be a property of T, or GetProperty returns null and reading
          // PropertyType throws.
          string[] pathParts = prop.Key.Split('.');
          string searchValue = prop.Value.Value;
          PropertyInfo propInfo = t.GetProperty(pathParts[0]);
          Expression propertyName = parameterX;
          Type typeProperty = t.GetProperty(pathParts[0]).PropertyType;

          Expression expressionBegin = Expression.Equal(Expression.Constant(true), Expression.Constant(true));
          for (int i = 1; i < pathParts.Length; i++)
          {
            propertyName = Expression.Property(propertyName, pathParts[i - 1]);
            typeProperty = propInfo.PropertyType;
            propInfo = typeProperty.GetProperty(pathParts[i]);
            expressionBegin = Expression.AndAlso(
                expressionBegin,
                Expression.NotEqual(propertyName, Expression.Constant(null))
              );
          }
          Expression property = Expression.Property(propertyName, propInfo);

          if (propInfo.PropertyType != typeof(bool) && propInfo.PropertyType != typeof(DateTime)
            && propInfo.PropertyType != typeof(bool?) && propInfo.PropertyType != typeof(DateTime?))
          {
            double numericValue;
            bool isNumericValue = double.TryParse(searchValue, out numericValue);
            // This is true for a non-string property whose text parses as a number, or for EMPTY
            // and NOT_EMPTY whatever the text. For example, an int property with "5" and OVER
            // takes the comparison branch. A string property with "5" and OVER falls through to
            // the case-insensitive substring match.
            bool isNumericAndSimleCompare = propInfo.PropertyType != typeof(string) && isNumericValue || typeCondition.Equals(TypeTableFilterConsts.EMPTY, StringComparison.OrdinalIgnoreCase) || typeCondition.Equals(TypeTableFilterConsts.NOT_EMPTY, StringComparison.OrdinalIgnoreCase);
            if ((typeCondition.Equals(TypeTableFilterConsts.OVER, StringComparison.OrdinalIgnoreCase)
              || typeCondition.Equals(TypeTableFilterConsts.OVER_OR_EQUALS, StringComparison.OrdinalIgnoreCase)
              || typeCondition.Equals(TypeTableFilterConsts.LESS, StringComparison.OrdinalIgnoreCase)
              || typeCondition.Equals(TypeTableFilterConsts.LESS_OR_EQUALS, StringComparison.OrdinalIgnoreCase)
              || typeCondition.Equals(TypeTableFilterConsts.EQUALS, StringComparison.OrdinalIgnoreCase)
              || typeCondition.Equals(TypeTableFilterConsts.EMPTY, StringComparison.OrdinalIgnoreCase)
              || typeCondition.Equals(TypeTableFilterConsts.NOT_EMPTY, StringComparison.OrdinalIgnoreCase)) && isNumericAndSimleCompare)
            {
              // The property type's converter parses the text into that type, so "5" becomes int 5
              // for an int property. Text that parses as a double but not as that type, such as
              // "5.5" for an int, makes ConvertFromString throw. Comparing the helper's result
              // with true needs that result to be a boolean expression.
              object numericConstant = TypeDescriptor.GetConverter(propInfo.PropertyType).ConvertFromString(searchValue);
              property = Expression.Equal(LinqDinamicExpressionCreator.MyGreaterOrLessThan(propInfo.PropertyType, property,
                                 Expression.Constant(numericConstant), typeCondition, parameterX, prop.Key), Expression.Constant(true));
            }
            else if (propInfo.PropertyType != typeof(string))
              property = BuildContainsExpression(property, propInfo.PropertyType, searchValue);
            else if (typeCondition.Equals(TypeTableFilterConsts.EQUALS, StringComparison.OrdinalIgnoreCase))
            {
              // For EQUALS on a string, exact equality joins the guard chain. The Contains test
              // built next is ANDed with it later, so equality decides the match.
              expressionBegin = Expression.AndAlso(expressionBegin, Expression.Equal(property, Expression.Constant(searchValue)));
              property = Expression.Call(property, "Contains", null, Expression.Constant(searchValue));
            }
            else
            {
              // Every other string condition, including the default CONTAINS and OVER or LESS on
              // text, becomes a substring test with both sides upper-cased, so letter case is
              // ignored.
              searchValue = searchValue.ToUpper();
              property = Expression.Call(property, "ToUpper", null);
              expressionBegin = Expression.AndAlso(expressionBegin, Expression.NotEqual(property, Expression.Constant(null)));
              property = Expression.Call(property, "Contains", null, Expression.Constant(searchValue));
            }
          }
          else
          {
            if (propInfo.PropertyType == typeof(DateTime?) || propInfo.PropertyType == typeof(DateTime))
            {
              // Dates are matched by substring of their text form, not by range; a never-null date
              // is read as DateTime? like a nullable one.
              if (propInfo.PropertyType == typeof(DateTime))
                property = Expression.Convert(property, typeof(DateTime?));
              // Null dates are excluded before BuildContainsExpression reads .Value.
              // propInfo.PropertyType is still passed as it is, because the type test there
              // matches "System.DateTime" inside the nullable type's full name as well.
              expressionBegin = Expression.AndAlso(expressionBegin, Expression.NotEqual(property, Expression.Constant(null)));
              property = BuildContainsExpression(property, propInfo.PropertyType, searchValue);
            }
            else
            {
              // typeCondition is not consulted for booleans. bool.Parse accepts "true" or "false"
              // in any letter case, and any other text throws FormatException.
              bool boolValue = bool.Parse(searchValue);
              if (propInfo.PropertyType == typeof(bool?))
                property = Expression.Equal(property, Expression.Constant(boolValue, typeof(bool?)));
              else
                property = Expression.Equal(property, Expression.Constant(boolValue));
            }
          }

          expressionBegin = Expression.AndAlso(
              expressionBegin,
              property
            );

          // Example with entries Name "iv" and Age "30": true && (true && Name.ToUpper() != null
          // && Name.ToUpper().Contains("IV")) && (true && the Age comparison).
          expressionBeginFinal = Expression.AndAlso(
              expressionBeginFinal,
              expressionBegin
            );
        }

        var exp = Expression.Lambda<Func<T, bool>>(expressionBeginFinal, parameterX);

        var parameter = Expression.Parameter(typeof(IQueryable<T>), "list");
        var selector = Expression.Call(
            typeof(Queryable),
            whereMethodName,
            new[] { typeof(T) }, // Необходимо указать типы обобщенного метода.
            parameter, exp);    // Параметры метода расширения.
                                //компиляция и выполнение выражения
        return Expression.Lambda<Func<IQueryable<T>, IQueryable<T>>>(selector, parameter).Compile().Invoke(list);
      }
      return list;
    }

    /// <summary>
    /// Complex with a Name sums that property path, supporting int, double and decimal keys; other
    /// types give 0. Simple with the exact Name "Count" returns the row count. Every other
    /// combination returns 0. summaryParam must not be null.
    /// </summary>
    public static decimal SumDynamic<T>(this IQueryable<T> list, SummaryQueryParam summaryParam) where T : Core.Data.DomainObject
    {
      var sumMethodName = "Sum";
      var countName = "Count";
      Type keyType;

      var parameter = Expression.Parameter(typeof(IQueryable<T>), "list");


      if (!string.IsNullOrWhiteSpace(summaryParam.Name) && summaryParam.SummaryType == SummaryType.Complex)
      {
        // Rows where the path is broken contribute the default of the key type, which is 0 for
        // numbers.
        Expression propertyWithConditionsVisibility = GetSortExpression<T>(summaryParam.Name, out keyType); //x.Name
        // The database sums no rows to NULL, so the sum is taken over the nullable type and an
        // empty query gives 0.
        var sumSelector = (LambdaExpression)propertyWithConditionsVisibility;
        // The body is rebuilt into a new lambda over the same parameter, so it stays bound to x. A
        // reference key type fails here, since Nullable<> accepts only value types.
        propertyWithConditionsVisibility = Expression.Lambda(Expression.Convert(sumSelector.Body, typeof(Nullable<>).MakeGenericType(keyType)), sumSelector.Parameters);

        // Only T is given as a type argument. Expression.Call picks the Sum overload whose
        // selector return type matches, for example Func<T, int?>. A value type with no such
        // overload, such as DateTime, makes this call throw. Long and float have overloads but
        // reach the final return 0 below.
        MethodCallExpression selector = Expression.Call(
            typeof(Queryable),
            sumMethodName,
            new[] { typeof(T) }, // Необходимо указать типы обобщенного метода.
            parameter, propertyWithConditionsVisibility);    // Параметры метода расширения.

        if (keyType.Equals(typeof(int)))
          return Expression.Lambda<Func<IQueryable<T>, int?>>(selector, parameter)
                .Compile()
                .Invoke(list) ?? 0;

        if (keyType.Equals(typeof(double)))
          return (decimal)(Expression.Lambda<Func<IQueryable<T>, double?>>(selector, parameter)
                .Compile()
                .Invoke(list) ?? 0);

        if (keyType.Equals(typeof(decimal)))
          return Expression.Lambda<Func<IQueryable<T>, decimal?>>(selector, parameter)
                .Compile()
                .Invoke(list) ?? 0;

        return 0;
      }
      else if (!string.IsNullOrWhiteSpace(summaryParam.Name) && !summaryParam.Name.Equals(countName) && summaryParam.SummaryType == SummaryType.Simple)
        return 0;
      else if (!string.IsNullOrWhiteSpace(summaryParam.Name) && summaryParam.Name.Equals(countName) && summaryParam.SummaryType == SummaryType.Simple)
        return Queryable.Count(list);
      else
        return 0;
    }

    /// <summary>
    /// Splits on ':' and treats the second part as descending only when it is exactly "true". For
    /// example, "Name:true" gives ("Name", true), while "Name:TRUE" or "Name" gives ("Name",
    /// false). When sortString is blank or contains "undefined", defaultSortString must not be
    /// null.
    /// </summary>
    static KeyValuePair<string, bool> GetColumnDescendingPair(string sortString, string defaultSortString)
    {
      string[] sortParts = null;
      if (!string.IsNullOrWhiteSpace(sortString) && sortString.IndexOf("undefined") == -1)
        sortParts = sortString.Split(':');
      else
        sortParts = defaultSortString.Split(':');
      return new KeyValuePair<string, bool>(sortParts[0], (sortParts.Count() > 1) && (sortParts[1] == "true"));
    }

    /// <summary>
    /// Параметризует выражение типа x => x.Key.IsVisible, где Key - это свойство к сущности T.
    /// </summary>
    /// <typeparam name="T">Тип выражения.</typeparam>
    /// <param name="propertyName">Имя свойства.</param>
    /// <param name="keyType">Тип свойства.</param>
    /// <returns>Параметризованное выражение типа x => x.Key.</returns>
    static Expression GetSortExpression<T>(string propertyName, out Type keyType) where T : Core.Data.DomainObject
    {
      Type t = typeof(T);
      ParameterExpression parameterX = Expression.Parameter(t, "x");
      string[] pathParts = propertyName.Split('.');
      Expression pathExpression = parameterX;
      Expression notNullCondition = Expression.Equal(Expression.Constant(true), Expression.Constant(true));
      PropertyInfo propInfo = t.GetProperty(pathParts[0]);

      Type type = t.GetProperty(pathParts[0]).PropertyType;
      // Unlike the walk in WhereDynamic, type moves to each step's property type. For
      // "Owner.Name", the loop ends with pathExpression x.Owner, the guard x.Owner != null, and
      // type string.
      for (int i = 1; i < pathParts.Length; i++)
      {
        pathExpression = Expression.Property(pathExpression, pathParts[i - 1]);
        propInfo = type.GetProperty(pathParts[i]);
        type = propInfo.PropertyType;
        notNullCondition = Expression.AndAlso(
                notNullCondition,
                Expression.NotEqual(pathExpression, Expression.Constant(null))
              );
      }
      var property = Expression.MakeMemberAccess(pathExpression, propInfo);
      object valueTypeNull;
      // This picks the value for the false branch of the conditional built below: "" for strings,
      // the zero value for other value types, and null for the rest.
      if (type.Name == "String")
        valueTypeNull = "";
      else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
      {
        // For a nullable property such as int? Age, the result becomes x => (true &&
        // x.Age.HasValue) ? x.Age.Value : 0. The key type is then int, so null values sort and sum
        // as 0.
        valueTypeNull = MakeNullableDefault(type);
        notNullCondition = Expression.AndAlso(notNullCondition, Expression.Property(property, "HasValue"));
        property = Expression.Property(property, "Value");

        type = Nullable.GetUnderlyingType(type);
      }
      else if (type.IsValueType)
        valueTypeNull = MakeValueTypeDefault(type);
      else
        valueTypeNull = null;


      // Expression.Condition needs both branches to have one type. The defaults above are built
      // with the final key type, so for example an int 0 matches x.Age.Value.
      notNullCondition = Expression.Condition(
          notNullCondition,
          property,
          Expression.Constant(valueTypeNull)
          );
      keyType = type;
      // Building the lambda with an explicit Func<T, keyType> delegate type produces an
      // Expression<Func<...>> instance. SumDynamic casts that instance to LambdaExpression, and
      // Queryable methods can take it directly.
      Type delegateType = typeof(Func<,>).MakeGenericType(t, type);
      return Expression.Lambda(delegateType, notNullCondition, parameterX);
    }

    /// <summary>
    /// Calls MakeDefault&lt;T1&gt; by reflection with a type known only at run time and returns the
    /// boxed default, such as 0 for int. The method is found by its name string, so renaming
    /// MakeDefault makes GetMethod return null and the call throw.
    /// </summary>
    static object MakeValueTypeDefault(Type type)
    {
      return typeof(LinqToQueryableExtensions).GetMethod("MakeDefault", BindingFlags.NonPublic | BindingFlags.Static)
        .MakeGenericMethod(type)
        .Invoke(null, new Object[] { });
    }

    static T1 MakeDefault<T1>()
    {
      return default(T1);
    }

    /// <summary>
    /// Returns the underlying type's default, not null; for int? it returns 0.
    /// </summary>
    static object MakeNullableDefault(Type t)
    {
      Type unnulledType = Nullable.GetUnderlyingType(t);
      return MakeValueTypeDefault(unnulledType);
    }

    /// <summary>
    /// Tests the decimal's text form, which uses the current culture's decimal separator. For
    /// example, 12.50m gives "12.50" with a dot separator, so "2.5" matches.
    /// </summary>
    public static bool Contains(this decimal obj, string value)
    {
      return obj.ToString().Contains(value);
    }

    /// <summary>
    /// Returns a boolean expression chosen by the type's full name. Dates are read through .Value
    /// and ToString. Decimals use SqlFunctions.StringConvert with width 10 and 2 decimals. Every
    /// other type is converted to double? and uses the one-argument StringConvert, which SQL
    /// Server's STR renders with no decimals. The search text is then matched as a substring.
    /// </summary>
    private static Expression BuildContainsExpression(Expression property, Type propertyType, string searchValue)
    {
      MethodInfo method = typeof(string).GetMethod("Contains", new[] { typeof(string) });
      Expression expressionBegin = null;
      // The .Value access in this branch needs a DateTime?; WhereDynamic converts a never-null
      // DateTime to it first.
      if (propertyType.FullName.IndexOf("System.DateTime") > -1)
        expressionBegin = Expression.Call(
                      Expression.Call(Expression.Property(property, "Value"), "ToString", null),
                      method,
                      Expression.Constant(searchValue)
                  );
      else if (propertyType.FullName.IndexOf("System.Decimal") > -1)
      {
        // StringConvert takes decimal? only, so the property is converted to it whatever its own
        // type.
        Type type = typeof(decimal?);
        // SQL Server's STR right-aligns the number in 10 characters with 2 decimals, so 12.5
        // becomes "     12.50".
        MethodInfo stringConvertMethodInfo = typeof(System.Data.Entity.SqlServer.SqlFunctions).GetMethod("StringConvert", new Type[] { type, typeof(int?), typeof(int?) });

        expressionBegin = Expression.Call(
                        Expression.Call(
                          stringConvertMethodInfo,
                          Expression.Convert(property, type),
                          Expression.Convert(Expression.Constant(10), typeof(int?)),
                          Expression.Convert(Expression.Constant(2), typeof(int?))
                        ),
                        method,
                        Expression.Constant(searchValue.Replace(',', '.'))
                    );
        // The second test uses ',' in place of '.'. For the input "12,5", the first test looks for
        // "12.5" and matches "12.50", so either separator typed by the user can match.
        var expression2 = Expression.Call(
                        Expression.Call(
                          stringConvertMethodInfo,
                          Expression.Convert(property, type),
                          Expression.Convert(Expression.Constant(10), typeof(int?)),
                          Expression.Convert(Expression.Constant(2), typeof(int?))
                        ),
                        method,
                        Expression.Constant(searchValue.Replace('.', ','))
                    );
        expressionBegin = Expression.Or(expressionBegin, expression2);
      }
      else
        expressionBegin = Expression.Call(
            Expression.Call(typeof(System.Data.Entity.SqlServer.SqlFunctions).GetMethod("StringConvert", new Type[] { typeof(double?) }), Expression.Convert(property, typeof(double?))),
            method,
            Expression.Constant(searchValue)
        );

      return expressionBegin;
    }
  }
}

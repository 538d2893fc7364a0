/*
 * Builds a comparison expression for a dynamic table filter from two operand expressions and a
 * filter-type code, matched case-insensitively against TypeTableFilterConsts. Before it picks the
 * operator, it aligns nullability: when exactly one operand is Nullable<T>, the other is wrapped
 * in a Convert to that type, because the Expression comparison factories need both sides to share
 * a type. The EQUALS case rebuilds the left side from the parameter and the dotted field name, and
 * takes e2's raw constant value. IsNullableType serves the alignment step.
 */
namespace IS.DaldeNia.Platform.DAL.Common.LinqDinamic {
    using System;
    using System.Linq.Expressions;
    using System.Text;
    using IS.DaldeNia.Platform.Core.Data.Consts;
    
    
    /// <summary>
    /// Класс для динамического построения LINQ-выражений.
    /// </summary>
    internal static class LinqDinamicExpressionCreator { 
      /// <summary>
      /// Получение лямбда выражения для фильтра, работает для числовых типов и типов DateTime 
      /// </summary>
      internal static System.Linq.Expressions.Expression MyGreaterOrLessThan(Type propertyType, System.Linq.Expressions.Expression e1, System.Linq.Expressions.Expression e2, string filterType, ParameterExpression parameter, string fieldName) {
         // For example, if e1 is int? and e2 is int, e2 becomes Convert(e2, int?), so the
         // comparison sees int? on both sides and is lifted.
         if (IsNullableType(e1.Type) && !IsNullableType(e2.Type)) {
            e2 = System.Linq.Expressions.Expression.Convert(e2, e1.Type);
         }
         else if (!IsNullableType(e1.Type) && IsNullableType(e2.Type)) {
            e1 = System.Linq.Expressions.Expression.Convert(e1, e2.Type);
         }

         if (filterType.Equals(TypeTableFilterConsts.OVER, StringComparison.OrdinalIgnoreCase)) {
            return System.Linq.Expressions.Expression.GreaterThan(e1, e2);
         }
         if (filterType.Equals(TypeTableFilterConsts.OVER_OR_EQUALS, StringComparison.OrdinalIgnoreCase)) {
            return System.Linq.Expressions.Expression.GreaterThanOrEqual(e1, e2);
         }
         if (filterType.Equals(TypeTableFilterConsts.LESS, StringComparison.OrdinalIgnoreCase)) {
            return System.Linq.Expressions.Expression.LessThan(e1, e2);
         }
         if (filterType.Equals(TypeTableFilterConsts.LESS_OR_EQUALS, StringComparison.OrdinalIgnoreCase)) {
            return System.Linq.Expressions.Expression.LessThanOrEqual(e1, e2);
         }
         if (filterType.Equals(TypeTableFilterConsts.EQUALS, StringComparison.OrdinalIgnoreCase)) {
            // Builds one Property access for each dot-separated segment, so "Owner.Age" becomes
            // parameter.Owner.Age.
            System.Linq.Expressions.Expression property = System.Linq.Enumerable.Aggregate(fieldName.Split('.'), (System.Linq.Expressions.Expression)parameter, System.Linq.Expressions.Expression.Property);
            // e2 is either a bare constant or the Convert wrapper added above, in which case the
            // value is read from its operand; any other shape throws InvalidCastException.
            var c = e2 is ConstantExpression ? ((ConstantExpression)e2).Value : ((ConstantExpression)((UnaryExpression)e2).Operand).Value;
            ConstantExpression constant = System.Linq.Expressions.Expression.Constant(c);
            return System.Linq.Expressions.Expression.Equal(property, System.Linq.Expressions.Expression.Convert(constant, e1.Type));
         }
         if (filterType.Equals(TypeTableFilterConsts.EMPTY, StringComparison.OrdinalIgnoreCase)) {
            // A null constant typed as e1.Type requires e1 to be a nullable or reference type.
            return System.Linq.Expressions.Expression.Equal(e1, System.Linq.Expressions.Expression.Constant(null, e1.Type));
         }
         if (filterType.Equals(TypeTableFilterConsts.NOT_EMPTY, StringComparison.OrdinalIgnoreCase)) {
            return System.Linq.Expressions.Expression.NotEqual(e1, System.Linq.Expressions.Expression.Constant(null, e2.Type));
         }
         throw new Exception("Неизвестный тип фильтра для колонки в таблицы!");
      }

      #region Приватные методы

     /// <summary>
     /// True only for a closed Nullable&lt;T&gt;; reference types give false.
     /// </summary>
     private static bool IsNullableType(Type t) {
       return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>);
     }
      
        #endregion
    }
}

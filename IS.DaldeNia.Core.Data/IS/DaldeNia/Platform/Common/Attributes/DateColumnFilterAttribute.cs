using System;

namespace IS.DaldeNia.Platform.Common.Attributes
{
    /// <summary>
    /// Marks a property searched as a date without time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DateColumnFilterAttribute : Attribute
    {
    }
}

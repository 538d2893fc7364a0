using System;

namespace IS.DaldeNia.Platform.Common.Attributes
{
    /// <summary>
    /// Marks a property searched as a date with time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DateTimeColumnFilterAttribute : Attribute
    {
    }
}

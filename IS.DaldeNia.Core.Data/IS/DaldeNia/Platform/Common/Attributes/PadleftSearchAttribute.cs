using System;

namespace IS.DaldeNia.Platform.Common.Attributes
{
    /// <summary>
    /// Marks a number searched as its six-digit zero-padded text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PadleftSearchAttribute : Attribute
    {
    }
}

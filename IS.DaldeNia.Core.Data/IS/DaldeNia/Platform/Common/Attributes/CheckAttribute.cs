using System;
using System.Linq;
using System.Reflection;

namespace IS.DaldeNia.Platform.Common.Attributes
{
    /// <summary>
    /// Finds the properties of an object that carry a given attribute.
    /// </summary>
    public class CheckAttribute
    {
        public PropertyInfo[] GetFieldsByIsAttribute(object entity, Attribute attribute)
        {
            return entity.GetType().GetProperties().Where(x => Attribute.IsDefined(x, attribute.GetType())).ToArray();
        }
    }
}

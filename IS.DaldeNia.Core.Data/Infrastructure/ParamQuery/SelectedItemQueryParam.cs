using System.Collections.Generic;

namespace IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>
    /// A register request that also names the rows the user has selected.
    /// </summary>
    public class SelectedItemQueryParam : BaseQueryParam
    {
        public List<long> selectedItemsId { get; set; }
    }
}

using System;

namespace IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>
    /// A register request limited to an inspectorate and a period.
    /// </summary>
    public class RegisterQueryParam : SelectedItemQueryParam
    {
        public long? inspectorate_Id { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}

namespace IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery.Payment
{
    /// <summary>
    /// Register request for fee types, optionally limited to one payment group.
    /// </summary>
    public class PaidActionTypeQueryParam : BaseQueryParam
    {
        public long? PaymentGroupId { get; set; }
    }
}

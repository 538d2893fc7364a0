namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// An adjustment of an unknown payment, giving its budget code.
    /// </summary>
    public class AdjustmentPayment : DomainObject
    {
        public string KBKAdjustment { get; set; }
    }
}

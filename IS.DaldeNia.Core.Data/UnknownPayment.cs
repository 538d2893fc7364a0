namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A payment document whose budget code comes from its adjustment.
    /// </summary>
    public class UnknownPayment : PaymentDocument
    {
        public long? AdjustmentPayment_Id { get; set; }

        public AdjustmentPayment AdjustmentPayment { get; set; }
    }
}

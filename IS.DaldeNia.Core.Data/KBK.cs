namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A budget classification code of a payment group.
    /// </summary>
    public class KBK : DomainObject
    {
        public string Code { get; set; }

        public bool IsDefault { get; set; }

        public long? PaymentGroup_Id { get; set; }

        public PaymentGroup PaymentGroup { get; set; }
    }
}

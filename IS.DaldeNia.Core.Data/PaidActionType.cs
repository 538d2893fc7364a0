namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A fee type (tariff): its action type, payment group and budget code (KBK).
    /// </summary>
    public class PaidActionType : DomainObject
    {
        public string Code { get; set; }

        public string KBK { get; set; }

        public string OldKBK { get; set; }

        public bool IsActive { get; set; }

        public long? ActionType_Id { get; set; }

        public ActionType ActionType { get; set; }

        public long? PaymentGroup_Id { get; set; }

        public PaymentGroup PaymentGroup { get; set; }
    }
}

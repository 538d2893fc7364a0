namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A payment document whose budget code (KBK) is known.
    /// </summary>
    public class KnownPayment : PaymentDocument
    {
        public string KBK { get; set; }
    }
}

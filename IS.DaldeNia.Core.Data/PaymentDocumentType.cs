namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A type of payment document.
    /// </summary>
    public class PaymentDocumentType : DomainObject
    {
        public string ShortName { get; set; }
    }
}

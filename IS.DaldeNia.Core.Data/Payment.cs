/*
 * Binds an amount from a payment document to a charge. PaidAction.Rest and PaymentDocument.Rest
 * each subtract these prices, and a null price counts as zero.
 */
namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A part of a payment document bound to a charge.
    /// </summary>
    public class Payment : DomainObject
    {
        public decimal? Price { get; set; }

        public long? PaidAction_Id { get; set; }

        public PaidAction PaidAction { get; set; }

        public long PaymentDocument_Id { get; set; }

        public PaymentDocument PaymentDocument { get; set; }

        public Payment()
        {
        }

        /// <summary>
        /// Sets the ids and the objects together but adds nothing to either Payment collection.
        /// Until the caller adds it, a charge priced 100 still shows Rest 100, not 60 after a 40
        /// payment.
        /// </summary>
        public Payment(decimal price, long paidAction_Id, long paymentDocument_Id, PaidAction paidAction, PaymentDocument paymentDocument)
        {
            Price = price;
            PaidAction_Id = paidAction_Id;
            PaymentDocument_Id = paymentDocument_Id;
            PaidAction = paidAction;
            PaymentDocument = paymentDocument;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A payment document of a person: its sum and the payments made from it.
    /// </summary>
    public class PaymentDocument : DomainObject
    {
        public string Number { get; set; }

        public decimal? MoneySum { get; set; }

        public DateTime? PaymentDate { get; set; }

        public DateTime? PresentationDate { get; set; }

        public bool? IsClosed { get; set; }

        public long? Person_Id { get; set; }

        public Person Person { get; set; }

        public long? Inspectorate_Id { get; set; }

        public Inspectorate Inspectorate { get; set; }

        public ICollection<Payment> Payment { get; set; }

        /// <summary>
        /// The part of the sum not yet bound to charges.
        /// </summary>
        public decimal Rest
        {
            get { return (MoneySum ?? 0m) - Payment.Sum(x => x.Price ?? 0m); }
        }

        public PaymentDocument()
        {
            Payment = new List<Payment>();
        }
    }
}

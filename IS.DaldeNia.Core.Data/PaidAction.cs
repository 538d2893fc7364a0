using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.Core.Data
{
    /// <summary>
    /// A charge of an operation: a fee type, its price and the payments bound to it.
    /// </summary>
    public class PaidAction : DomainObject
    {
        /// <summary>
        /// The fee types loaded by PaidActionTypeDAO.Load, for charges whose PaidActionType is not loaded.
        /// </summary>
        public static List<PaidActionType> _list;

        public decimal? Price { get; set; }

        public long? PaidActionType_Id { get; set; }

        public PaidActionType PaidActionType { get; set; }

        public long? Operation_Id { get; set; }

        public Operation Operation { get; set; }

        public ICollection<Payment> Payment { get; set; }

        /// <summary>
        /// PaidActionType, or the loaded fee type with PaidActionType_Id.
        /// </summary>
        public PaidActionType InternalPaidActionType
        {
            get { return PaidActionType ?? (_list == null ? null : _list.FirstOrDefault(x => x.Id == PaidActionType_Id)); }
        }

        /// <summary>
        /// The part of the price not yet covered by payments.
        /// </summary>
        public decimal Rest
        {
            get { return (Price ?? 0m) - Payment.Sum(x => x.Price ?? 0m); }
        }

        public PaidAction()
        {
            Payment = new List<Payment>();
        }
    }
}

/*
 * Queries PaidAction records belonging to an operation through the unit of work. Each query method
 * includes a different set of related data: payments, payment documents, the action type with its
 * payment group, or none.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using IS.DaldeNia.Platform.Core.Data;
using Core = IS.DaldeNia.Platform.Core;
using DAL = IS.DaldeNia.Platform.DAL;
using System.Data.Entity;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class PaidActionDAO : AbstractDAO<Core.Data.PaidAction>
    {
        public PaidActionDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        protected override IQueryable<PaidAction> DbSetView
        {
            get
            {
                return base.DbSet.Include(x => x.Payment);
            }
        }

        public decimal GetPaymentSumm(long paidActionId)
        {
            // The cast to decimal? makes Sum over zero payments return null, which ?? turns into
            // 0m. With no matching payments the result is 0.
            return _unitOfWork.DbSet<Payment>().Where(x => x.PaidAction.Id == paidActionId).Select(x => (decimal?)x.Price.Value).Sum() ?? 0m;
        }

        /// <summary>
        /// Loads the operation's actions, with their types and payments, into the context without
        /// returning them.
        /// </summary>
        public void Load(long operation_Id)
        {
            this.DbSet.Where(x => x.Operation.Id == operation_Id).Include(x => x.PaidActionType).Include(x => x.Payment).Load();
        }

        public List<Core.Data.PaidAction> Get(long operation_Id)
        {
            return DbSet.Where(x => x.Operation.Id == operation_Id).Include(x => x.Payment.Select(e => e.PaymentDocument)).ToList();
        }

        public List<Core.Data.PaidAction> GetForService(long operation_Id)
        {
            return DbSet.Where(x => x.Operation.Id == operation_Id).Include(x => x.PaidActionType.PaymentGroup).ToList();
        }

        /// <summary>
        /// Includes no related data, so navigation properties are filled only if already loaded.
        /// </summary>
        public List<Core.Data.PaidAction> GetOnlyPaidAction(long operation_Id)
        {
            return DbSet.Where(x => x.Operation.Id == operation_Id).ToList();
        }

    }
}

/*
 * Reads and updates KBK records through the shared unit of work, mostly filtering by payment group
 * or code. GetAll, the DbSetView query and the code lookup include each record's PaymentGroup.
 * SetNotDefaultAllKBKOnGroup changes loaded entities in place and leaves saving to the caller.
 */
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Windows.Forms;
using IS.DaldeNia.Platform.Core.Data;
using Core = IS.DaldeNia.Platform.Core;
using DAL = IS.DaldeNia.Platform.DAL;
using IS.DaldeNia.Platform.DAL.Common.Interface;
using System.Data.Entity;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class KbkDAO : AbstractDAO<Core.Data.KBK>, IKbkDAO
    {
        public KbkDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// Unlike GetAll, this does not include PaymentGroup.
        /// </summary>
        public List<Core.Data.KBK> GetAllByGroup(long idGroup)
        {
            return _unitOfWork.DbSet<Core.Data.KBK>().Where(x => x.PaymentGroup.Id == idGroup).ToList();
        }

        public override List<Core.Data.KBK> GetAll()
        {
            return base.DbSet.Include(x => x.PaymentGroup).ToList();
        }
        protected override IQueryable<KBK> DbSetView
        {
            get
            {
                return base.DbSet.Include(x => x.PaymentGroup);
            }
        }

        /// <summary>
        /// Sets IsDefault to false on every other KBK in the group and leaves the record with the
        /// given id as it is. It calls no save.
        /// </summary>
        public void SetNotDefaultAllKBKOnGroup(long idGroup, long id)
        {
            foreach (var item in _unitOfWork.DbSet<Core.Data.KBK>().Where(x => x.PaymentGroup.Id == idGroup && x.Id != id).ToList())
            {
                item.IsDefault = false;
            }
        }

        public KBK GetKBKOnCode(string code)
        {
            return base.DbSet.Include(x => x.PaymentGroup).FirstOrDefault(x => x.Code == code);
        }

        /// <summary>
        /// Reads the KBK string from the PaidActionType with this id, or returns null when no type
        /// matches.
        /// </summary>
        public string GetByPaidActionType(long id_PaidActionType)
        {
            return _unitOfWork.DbSet<Core.Data.PaidActionType>().Where(x => x.Id == id_PaidActionType).Select(x => x.KBK).FirstOrDefault();
        }
    }
}

/*
 * Reads inspector-role links, either alone or filtered by role name. It can also add the links of
 * inspectors who delegated rights to the given inspector for a period that covers the current
 * time.
 */
using IS.DaldeNia.Platform.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class InspectorRoleDAO : AbstractDAO<InspectorRole>
    {
        public InspectorRoleDAO(UnitOfWorkBase context) : base(context)
        {

        }
       
        public List<InspectorRole> GetRoleByInspectorId(long id)
        {
            return DbSet.Where(x => x.Inspector.Id == id).ToList();
        }

        public List<InspectorRole> GetRolePguByInspectorId(long id)
        {
            // Returns only links to the named role, so an empty list means the inspector does not
            // hold it.
            return DbSet
                .Where(x => x.Inspector.Id == id)
                .Include(x => x.Role)
                .Where(y => y.Role.Name == "ГТН_Администратор ПГУ")
                .ToList();
        }

        public List<InspectorRole> GetRoleWithDelegated(long id)
        {
            // The time is read once so both bounds compare against the same instant; both bounds
            // are inclusive.
            DateTime datenow = DateTime.Now;
            // Flattens the role links of every owner whose delegation lists the id among its
            // recipients, then unions them with the inspector's own links; Union drops rows that
            // appear in both sets.
            return _unitOfWork.DbSet<DelegatedRights>()
                    .Include(x=>x.InspectorRecipient)
                    .Include(x => x.InspectorOwner)
                    .Where(d => d.InspectorRecipient.Any(x=>x.Id==id) && datenow >= d.DateBegin && datenow <= d.DateEnd)
                    .Select(d=>d.InspectorOwner)
                    .SelectMany(x=>x.InspectorRole)
                .Union(DbSet.Where(x => x.Inspector.Id == id))
                .Include(x=>x.Role)
                .Include(x=>x.Inspector)
                .ToList();
        }
    }
}

/*
 * Loads roles with their parent and child links, the roles assigned to an inspector login, and
 * those roles merged with the roles delegated to that login, all built as Entity Framework queries
 * over the unit of work.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
	public class RoleDAO : AbstractDAO<Role>, IRoleDAO
	{
		public RoleDAO(UnitOfWorkBase context)
		   : base(context)
		{
		}

		public List<Role> GetAllWithChildAndParrentRoles()
		{
			return DbSet.Include(x => x.ParentRole).Include(x => x.ChildRole).ToList();
		}

		public List<Role> Get(string login)
		{
			return DbSet.Where(x => x.InspectorRole.Any(y => y.Inspector.Login == login)).ToList();
		}

		/// <summary>
		/// Adds the roles of every owner whose delegation to this login is current, with DateBegin
		/// and DateEnd both inclusive against local time taken once. Union drops duplicates, and
		/// the whole query runs at ToList.
		/// </summary>
		public List<Role> GetWithDelegated(string login)
		{
			var datenow = System.DateTime.Now;

			var rolesDelegated = _unitOfWork.DbSet<DelegatedRights>()
									.Include(x => x.InspectorRecipient)
									.Include(x => x.InspectorOwner)
									.Where(d => d.InspectorRecipient.Any(x => x.Login == login)
										&& datenow >= d.DateBegin
										&& datenow <= d.DateEnd)
									.Select(d => d.InspectorOwner)
									.SelectMany((x => x.InspectorRole.Select(z => z.Role)));

			var rolesCurrentInspector = DbSet.Where(x => x.InspectorRole.Any(y => y.Inspector.Login == login));
			return rolesDelegated.Union(rolesCurrentInspector).ToList();
		}

		/// <summary>
		/// Returns the unexecuted set so callers can add filters before it runs.
		/// </summary>
		public System.Linq.IQueryable<Role> GetAllQueryable()
		{
			return DbSet;
		}
	}
}

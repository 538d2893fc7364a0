/*
 * Reads inspector records through the shared unit of work and returns them as materialised lists
 * or single entities. Most methods query DbSet without related data. DbSetView also loads the
 * inspectorate, OKPDTR and each role link with its role, for the methods that read those. Many
 * queries drop accounts whose login contains one of two marker texts, and some narrow results by
 * the current region, inspector or inspectorate.
 */
using IS.DaldeNia.Platform.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using System.Data.Entity;
using System.Linq.Expressions;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class InspectorDAO : AbstractDAO<Inspector>, IInspectorDAO
    {
        public InspectorDAO(UnitOfWorkBase context) : base(context)
        {

        }

        /// <summary>
        /// Queries built on this view load the related data in the same query, so GetAll,
        /// GetByRoleName, GetByIds and GetInspectorateByInspectorId return inspectors with those
        /// navigation properties filled.
        /// </summary>
        protected override IQueryable<Inspector> DbSetView
        {
            get
            {
                return DbSet
                    .Include(x=>x.Inspectorate)
                    .Include(x=>x.OKPDTR)
                    .Include(x=>x.InspectorRole.Select(y=>y.Role));
            } 

        }

        public List<Inspector> GetByInspectorateId(long inspectorate_Id)
        {
            // Null logins are excluded first, then both marker texts are excluded; only
            // Inspectorate is loaded, not roles.
            return DbSet.Where(x => x.Inspectorate_Id == inspectorate_Id && x.Login != null && !x.Login.Contains("Автоматический") && !x.Login.Contains("[Удален]")).Include(x => x.Inspectorate).ToList();
        }

        public List<Inspector> GetAllActive()
        {
            // Applies the same login filter as GetByInspectorateId, across all inspectorates and
            // without loading related data.
            return DbSet.Where(x => x.Login != null && !x.Login.Contains("Автоматический") && !x.Login.Contains("[Удален]")).ToList();
        }

        public List<Inspector> GetByInspectorateCode(int code)
        {
            // An inspectorate code matches only within Current.RegionCode, cast to int for the
            // comparison.
            return DbSet.Where(x => x.Inspectorate.Code == code && x.Inspectorate.RegionCode == (int)Current.RegionCode).ToList();
        }

        public override List<Inspector> GetAll()
        {
            // Only the first marker text is excluded here, so accounts carrying the second marker
            // are still returned.
            return DbSetView.Where(x => !x.Login.Contains("Автоматический")).ToList();
        }

        public Inspector Get(string login)
        {
            // Returns null when no login matches.
            return DbSet.FirstOrDefault(x => x.Login==login);
        }

        public Inspector Get(string login, long inspectorateId)
        {
            return DbSet.FirstOrDefault(x => x.Login == login && x.Inspectorate_Id == inspectorateId);
        }

        public List<Inspector> Get(string login, string password)
        {
            // The password is encrypted before the query, so rows match only when their stored
            // Password equals the encrypted form; an empty list means no match.
            string pass = Encoder.DESEncrypt(password);
            return DbSet.Where(x => x.Login == login && x.Password==pass).ToList();
        }


        public List<Inspector> GetRegionInspector()
        {
            // Matches inspectors whose inspectorate Code is 0; GetWithoutRegionInspector returns
            // the other inspectorates.
            return DbSet.Where(x => x.Inspectorate.Code == 0).ToList();
        }

        public List<Inspector> GetInspectorIsAdmin(long inspectorate_Id)
        {
            return DbSet.Where(x => x.IsAdministrator && x.Inspectorate_Id == inspectorate_Id).ToList();
        }

        public List<Inspector> GetInspectorIsAdmin()
        {
            return DbSet.Where(x=>x.IsAdministrator).ToList();
        }

        public List<Inspector> GetWithoutRegionInspector()
        {
            return DbSet
                .Where(x => x.Inspectorate.Code != 0 && !x.Login.Contains("Автоматический"))
                .Include(x => x.Inspectorate)
                .ToList();
        }

        public List<Inspector> GetWithoutCurrentInspector()
        {
            // Excludes Current.Inspector_Id and orders the result by inspectorate code.
            return DbSet
                .Where(x => x.Id != Current.Inspector_Id && !x.Login.Contains("Автоматический"))
                .Include(x => x.Inspectorate)
                .OrderBy(x=>x.Inspectorate.Code)
                .ToList();
        }

        public string GetInspectorName(long id){
             // Only the three name columns are selected. Single throws if no inspector has the id,
             // and a null name part leaves an empty slot, such as a trailing space when Middlename
             // is null.
             var inspData =  DbSet.Where(x=>x.Id==id)
                 .Select(x=> new {
                     x.Surname,
                     x.Firstname,
                     x.Middlename
                 }).Single();
            return $"{inspData.Surname} {inspData.Firstname} {inspData.Middlename}";
        }
     
        public List<Inspector> GetPguAdmin()
        {
            // The WHERE on ir.Role_Id drops inspectors with no role rows, so the left join behaves
            // as an inner join. TOP(1) compares against a single role id even if several roles
            // share the name.
            return _unitOfWork.ExecuteQuery<Inspector>($@"SELECT i.* FROM InspectorSet i
                  LEFT JOIN InspectorRoleSet ir on  ir.Inspector_Id = i.Id
                  WHERE ir.Role_Id = (SELECT TOP(1) Id FROM RoleSet WHERE Name = 'ГТН_Администратор ПГУ')").ToList();
        }

        public List<Inspector> GetByRoleName(string role, long? inspectorate_Id)
        {
            // Deleted-marker logins are excluded with IndexOf == -1, and the role is matched by
            // name across the inspector's role links.
            IQueryable<Inspector> inspectorQuery = DbSetView.Where(x => x.Login.IndexOf("[Удален]") == -1 && x.InspectorRole.Select(z=>z.Role.Name).Contains(role));
            // A null inspectorate_Id returns matches from every inspectorate.
            if (inspectorate_Id != null)
            {
                return inspectorQuery.Where(x=>x.Inspectorate_Id == inspectorate_Id).ToList();
            }
            else
            {
                return inspectorQuery.ToList();
            }
        }

        public List<Inspector> GetByIds(long[] ids)
        {
            // An empty ids array yields an empty list.
            return DbSetView.Where(x => ids.Contains(x.Id)).ToList();
        }

        public Inspectorate GetInspectorateByInspectorId(long id)
        {
            // First throws when no inspector has the id.
            return DbSetView.Where(x => x.Id == id).Select(x => x.Inspectorate).First();
		}
    }
}

/*
 * Keeps a per-instance in-memory list of EPGU inspectorate mappings with their inspectorates
 * loaded. DbSetView fills it on first use, and the read methods then filter it with LINQ to
 * Objects. Calling Load again refreshes it. SaveChanges writes through its own UnitOfWorkPlatform,
 * not this DAO's context, and leaves the cached list as it was.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common.Common.Interface;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class EPGUInspectorateMappingDAO : AbstractDAO<EPGUInspectorateMapping>, IChacheDAO
    {

        public EPGUInspectorateMappingDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        protected override IQueryable<EPGUInspectorateMapping> DbSetView
        {
            get
            {
                if (_list == null)
                {
                    Load();
                }

                return _list.AsQueryable();
            }
        }

        /// <summary>
        /// Include fills each mapping's Inspectorate, so callers can read it after the context is
        /// gone; the list is ordered by Inspectorate_Id.
        /// </summary>
        public void Load()
        {
            _list = DbSet
                .Include(x => x.Inspectorate)
                .OrderBy(x => x.Inspectorate_Id)
                .ToList();
        }

        public override List<EPGUInspectorateMapping> GetAll()
        {
            return DbSetView.ToList();
        }
        public override EPGUInspectorateMapping GetById(long id)
        {
            return DbSetView.Include(x => x.Inspectorate)
                .Single(x => x.Id == id);
        }


        public void SaveChanges(EPGUInspectorateMapping item)
        {
            using (var db = new UnitOfWorkPlatform())
            {
                // Single throws unless exactly one stored row has this Id. Only the three fields
                // copied below are written back.
                var sItem = db.DbSet<EPGUInspectorateMapping>().Single(x => x.Id == item.Id);
                sItem.InspectorateCode = item.InspectorateCode;
                sItem.Inspectorate_Id = item.Inspectorate_Id;
                sItem.DoNotReceiveNotification = item.DoNotReceiveNotification;
                db.SaveChanges();
            }
        }

        public List<EPGUInspectorateMapping> GetInspectorateMappingByInspectorate(long inspectorateId)
        {
            return DbSetView.Where(x => x.Inspectorate_Id == inspectorateId).ToList();
        }

    }
}

/*
 * Reads USMT error records with their inspectorate loaded and counts those in status 0 or 3.
 */
using IS.DaldeNia.Platform.Core.Data;
using System;
using System.Data.Entity;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTErrorDAO : AbstractDAO<USMTError>
    {
        public USMTErrorDAO(UnitOfWorkBase context)
            : base(context)
        { }
        /// <summary>
        /// Overrides the base view query so that reads through DbSetView load Inspectorate with
        /// each error.
        /// </summary>
        protected override IQueryable<USMTError> DbSetView
        {
            get
            {
                return DbSet.Include(x => x.Inspectorate);
            }
        }

        public int CountErrorRecords()
        {
            return DbSetView.Where(x => x.Status == 0 || x.Status == 3).Count();
        }
    }
}

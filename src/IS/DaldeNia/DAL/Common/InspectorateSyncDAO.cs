/*
 * Stores one synchronization date per inspectorate: it looks up the row for an inspectorate id,
 * and writes a date for the session's inspectorate, inserting the row if absent and saving at
 * once.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.DAL.Common
{
	public class InspectorateSyncDAO : AbstractDAO<Platform.Core.Data.InspectorateSync>
	{
		public InspectorateSyncDAO(UnitOfWorkBase context) : base(context)
		{
		}

		public Platform.Core.Data.InspectorateSync GetByInspectorate_Id(long inspectorate_Id)
		{
			return DbSet.FirstOrDefault(x => x.Inspectorate_Id == inspectorate_Id);
		}
		
		/// <summary>
		/// Does nothing when Current.Inspectorate is null; SingleOrDefault expects at most one row
		/// per inspectorate and throws if there are more.
		/// </summary>
		public void UpdateDateSync(DateTime datetime)
		{
            if (Current.Inspectorate != null)
            {
                Platform.Core.Data.InspectorateSync sync = DbSet.SingleOrDefault(x => x.Inspectorate_Id == Current.Inspectorate_Id);
                if (sync == null)
                {
                    Platform.Core.Data.InspectorateSync syncNew = new Platform.Core.Data.InspectorateSync();
                    {
						syncNew.SyncDate = datetime;
						syncNew.Inspectorate_Id = Current.Inspectorate_Id;
                    }

                    this.Add(syncNew);
                }
                else
                {
                    sync.SyncDate = datetime;
                }
                // Persists either the new row or the change to the tracked entity.
                _unitOfWork.SaveChangesWithoutCheck();
            }
        }

	}
}

/*
 * Creates deletion request entities and queues them in the unit of work's set.
 */
using IS.DaldeNia.Platform.Core.Data;
using System;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTDeletedRecordsDAO : AbstractDAO<USMTDeletedRecords>
    {
        public USMTDeletedRecordsDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// Only adds the item to the DbSet, so nothing is written until the caller saves the unit
        /// of work. A null or empty numDocAdditional is stored as "0", and Status is left at its
        /// default.
        /// </summary>
        public USMTDeletedRecords AddRecord(long? numDocRegional, String numDocAdditional, int numRegion, DateTime deletionDate, String deletionCause, string table)
        {
            USMTDeletedRecords item = new USMTDeletedRecords();
            item.DeletionCause = deletionCause;
            item.DeletionDate = deletionDate;
            item.NumDocRegional = numDocRegional;
            if (String.IsNullOrEmpty(numDocAdditional))
                item.NumDocAdditional = "0";
            else item.NumDocAdditional = numDocAdditional;
            item.NumRegion = numRegion;
            item.TableName = table;
            _unitOfWork.DbSet<USMTDeletedRecords>().Add(item);
            return item;
        }
    }
}

/*
 * Works on the SMEV query log: it counts queries per Url and Type over a date range, counts all
 * rows, and deletes old entries in batches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Domain.SMEV;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.Platform.DAL.SMEV
{
	public class SMEVLogDAO : AbstractDAO<SmevLog>, ICleanableDAO
	{
		public SMEVLogDAO(UnitOfWorkBase context) : base(context)
		{

		}

		public List<SMEVStatisticView> GetStatistic(DateTime beginDate, DateTime endDate)
		{
			beginDate = DateHelper.StartOfDay(beginDate);
			endDate = DateHelper.EndOfDay(endDate);

			return _unitOfWork.ExecuteQuery<SMEVStatisticView>(@"SELECT [Url],[Type],COUNT(Id) AS CountQuery FROM SmevLogSet WHERE [DateQuery] BETWEEN {0} AND {1} GROUP BY [Url],[Type]", beginDate, endDate)
				.ToList();
		}

		/// <summary>
		/// Each pass removes up to 100 rows older than age days inside its own new
		/// UnitOfWorkPlatform, which is saved and disposed. Passes repeat until one finds nothing,
		/// and the total removed is returned.
		/// </summary>
		public long DeleteOutdatedEntities(long age)
		{
			var deleteDate = DateTime.Now.AddDays(-age);
			var countDeleted = 0;
			while (true)
			{
				using (var unitOfWork = new UnitOfWorkPlatform())
				{
					var dao = new SMEVLogDAO(unitOfWork);
					var entities = dao.DbSet.Where(x => x.DateQuery < deleteDate).Take(100).ToList();
					if (entities.Count == 0)
						break;

					countDeleted += entities.Count;
					foreach (var entity in entities)
					{
						dao.DbSet.Remove(entity);
					}
					unitOfWork.SaveChanges();
				}
			}

			return countDeleted;
		}

		public long GetCount()
		{
			return DbSet.Count();
		}
	}
}

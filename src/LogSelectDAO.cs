/*
 * Writes and reads a log of report selections. WriteLog opens and disposes its own unit of work,
 * so the entry is saved independently of the caller's context.
 */
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class LogSelectDAO: AbstractDAO<LogSelect>
    {
        public LogSelectDAO(UnitOfWorkBase context) : base(context)
        {
        }

        public static void WriteLog(string reportName, string conditionText)
        {
            using (UnitOfWorkPlatform unitOfWorkPlatform = new UnitOfWorkPlatform())
            {
                // An entry is written only when option type 46 holds "1" and an inspector is
                // current; otherwise nothing is saved.
                if ((new PlatformOptionDAO(unitOfWorkPlatform).GetByOptionTypeId(46).ValueData == "1") && (Current.Inspector != null))
                {
                    new LogSelectDAO(unitOfWorkPlatform).Add(new LogSelect(Current.Inspector_Id, reportName, conditionText, DateTime.Now));
                    unitOfWorkPlatform.SaveChanges();
                }
            }
        }

        public List<LogSelectView> Get(DateTime? beginDate, DateTime? endDate)
        {
            // A null bound falls back to the row's own LogTime. With beginDate null and endDate
            // set, every row up to endDate is returned. With both null, every row with a non-null
            // LogTime is returned, in time order.
            return _unitOfWork.ExecuteQuery<LogSelectView>($@"SELECT * FROM vwLogSelect WHERE LogTime BETWEEN ISNULL({{0}}, LogTime) AND ISNULL({{1}}, LogTime) ORDER BY LogTime", beginDate, endDate).ToList();
        }
    }
}

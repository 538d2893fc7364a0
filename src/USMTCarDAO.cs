/*
 * Reads exported car report rows with their error text, the car's update timestamp and, in the
 * unfiltered listing, the deletion status and message, and re-marks cars for sending. Both readers
 * share the day-widened date window and the partial Id match. MarkForSending takes rows of the
 * kind they return.
 */
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTCarDAO : AbstractDAO<USMTCarView>
    {
        public USMTCarDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        /// <summary>
        /// Dates are widened to whole days by DateHelper. A null bound reaching ISNULL falls back
        /// to the row's own export date, which leaves that side open. The car join strips the first
        /// character of the report Id, so Id 1234 matches CarSet.Number 234.
        /// </summary>
        public List<USMTCarView> GetAll(DateTime? startDate, DateTime? endDate, String Id)
        {
            var startOfDayStartDate = DateHelper.StartOfDay(startDate);
            var endOfDayEndDate = DateHelper.EndOfDay(endDate);
            String xxId = (!String.IsNullOrWhiteSpace(Id)) ? "%" + Id + "%" : "";
            return _unitOfWork.ExecuteQuery<USMTCarView>(@"SELECT c.*, e.ErrorText, CONVERT(bigint, car.UpdateTimestamp) AS CarTimestamp, d.Status AS StatusDeleted, im.ResultText
                  FROM USMTReportFederalCarSet c 
                  LEFT JOIN USMTErrorSet e ON c.Id = e.RecordId 
                  LEFT JOIN CarSet car ON car.Number = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id))-1))
                  LEFT JOIN USMTDeletedRecordsSet d on d.NumDocRegional = c.Id
                  LEFT JOIN USMTInformationMessageSet im on im.USMTDeletedRecords_Id = d.Id
                  WHERE c.UsmtExportDate BETWEEN ISNULL({0}, c.UsmtExportDate) AND ISNULL({1}, c.UsmtExportDate) " +
                                                (!String.IsNullOrWhiteSpace(xxId) ? "AND CAST(c.Id AS nvarchar) LIKE {2}" : ""),
                                               startOfDayStartDate, endOfDayEndDate, xxId).ToList();
        }

        /// <summary>
        /// Same as GetAll but limited to one inspectorate and without the deletion joins, so
        /// StatusDeleted and ResultText are not selected.
        /// </summary>
        public List<USMTCarView> GetByInspectorateId(long inspectorate_Id, DateTime? startDate, DateTime? endDate, String Id)
        {
            var startOfDayStartDate = DateHelper.StartOfDay(startDate);
            var endOfDayEndDate = DateHelper.EndOfDay(endDate);
            String xxId = (!String.IsNullOrWhiteSpace(Id)) ? "%" + Id + "%" : "";
            return _unitOfWork.ExecuteQuery<USMTCarView>(@"SELECT c.*, e.ErrorText, CONVERT(bigint, car.UpdateTimestamp) AS CarTimestamp
                  FROM USMTReportFederalCarSet c 
                  LEFT JOIN USMTErrorSet e ON c.Id = e.RecordId 
                  LEFT JOIN CarSet car ON car.Number = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id))-1))
                  WHERE c.Inspectorate_Id = {0} AND c.UsmtExportDate BETWEEN ISNULL({1}, c.UsmtExportDate) AND ISNULL({2}, c.UsmtExportDate) " +
                                                (!String.IsNullOrWhiteSpace(xxId) ? "AND CAST(c.Id AS nvarchar) LIKE {3}" : ""),
                                               inspectorate_Id, startOfDayStartDate, endOfDayEndDate, xxId).ToList();
        }
        /// <summary>
        /// Sets Number to itself for each row that has a Car_Id, which touches the car row without
        /// changing its data. Rows without a Car_Id are skipped, and SaveChanges runs once after
        /// the loop, even for an empty list.
        /// </summary>
        public void MarkForSending(List<USMTCarView> data)
        {
            foreach (var row in data)
            {
                if (row.Car_Id.HasValue)
                {
                    _unitOfWork.ExecuteCommand("UPDATE CarSet SET Number = Number WHERE Id = {0}", row.Car_Id.Value);
                }
            }
            _unitOfWork.SaveChanges();
        }
    }
}

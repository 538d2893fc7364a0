/*
 * Reads the federal temporary-registration report table together with export error text and the
 * linked OperationSet_TempRegistrationOperation row, filtered by export date, an optional Id
 * fragment and, in one variant, inspectorate. MarkForSending writes to those operation rows for
 * selected report rows.
 */
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTTempRegDAO : AbstractDAO<USMTTempRegView>
    {
        public USMTTempRegDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }
        public List<USMTTempRegView> GetAll(DateTime? startDate, DateTime? endDate, string Record_Id)
        {
            // '45' becomes '%45%', a contains match on the Id as text; blank input omits the LIKE
            // clause.
            var recordId = !string.IsNullOrWhiteSpace(Record_Id) ? "%" + Record_Id + "%" : "";
            var start = DateHelper.StartOfDay(startDate);
            var end = DateHelper.EndOfDay(endDate);
            // The operation is found by dropping the first character of the report Id, e.g. 945
            // gives 45; its Id becomes TempRegistrationOperation_Id, the key MarkForSending needs.
            // The deleted-record joins fill StatusDeleted and ResultText, and a row with NULL
            // UsmtExportDate never passes the date filter.
            return _unitOfWork.ExecuteQuery<USMTTempRegView>(
                @"SELECT c.*, e.ErrorText, CONVERT(bigint, car.UpdateTimestamp) AS CarTimestamp, car.Id AS TempRegistrationOperation_Id, d.Status AS StatusDeleted, im.ResultText
                FROM USMTReportFederalTempRegSet c 
                LEFT JOIN USMTErrorSet e ON c.Id = e.RecordId 
                LEFT JOIN OperationSet_TempRegistrationOperation car ON car.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id))-1))
                LEFT JOIN USMTDeletedRecordsSet d on d.NumDocRegional = c.Id
                LEFT JOIN USMTInformationMessageSet im on im.USMTDeletedRecords_Id = d.Id
                WHERE c.UsmtExportDate BETWEEN ISNULL({0}, c.UsmtExportDate) AND ISNULL({1}, c.UsmtExportDate) " +
                    (!string.IsNullOrWhiteSpace(recordId) ? "AND CAST(c.Id AS nvarchar) LIKE {2}" : ""), start, end, recordId)
                    .ToList();
        }

        public List<USMTTempRegView> GetByInspectorateId(long inspectorate_Id, DateTime? startDate, DateTime? endDate, string Record_Id)
        {
            var recordId = !string.IsNullOrWhiteSpace(Record_Id) ? "%" + Record_Id + "%" : "";
            var start = DateHelper.StartOfDay(startDate);
            var end = DateHelper.EndOfDay(endDate);
            // Same as GetAll restricted to one inspectorate, without the deleted-record columns.
            return _unitOfWork.ExecuteQuery<USMTTempRegView>(
                @"SELECT c.*, e.ErrorText, CONVERT(bigint, car.UpdateTimestamp) AS CarTimestamp, car.Id AS TempRegistrationOperation_Id
                FROM USMTReportFederalTempRegSet c 
                LEFT JOIN USMTErrorSet e ON c.Id = e.RecordId 
                LEFT JOIN OperationSet_TempRegistrationOperation car ON car.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id))-1))
                WHERE c.Inspectorate_Id = {0} AND c.UsmtExportDate BETWEEN ISNULL({1}, c.UsmtExportDate) AND ISNULL({2}, c.UsmtExportDate) " +
                    (!string.IsNullOrWhiteSpace(recordId) ? "AND CAST(c.Id AS nvarchar) LIKE {3}" : ""), inspectorate_Id, start, end, recordId)
                    .ToList();
        }

        public void MarkForSending(List<USMTTempRegView> data)
        {
            foreach (var item in data)
            {
                // Skips rows with no linked operation; GRZNumber is set to itself, so the row is
                // written without changing.
                if (item.TempRegistrationOperation_Id.HasValue)
                    _unitOfWork.ExecuteCommand(@"UPDATE OperationSet_TempRegistrationOperation SET GRZNumber = GRZNumber WHERE Id = {0}", item.TempRegistrationOperation_Id.Value);
            }
            // Called once after the loop, even when data is empty.
            _unitOfWork.SaveChanges();
        }
    }
}

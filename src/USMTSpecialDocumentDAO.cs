/*
 * Reads the federal special-document report table, with any export error text and the linked
 * SpecialDocumentSet row, filtered by export date, an optional Id fragment and, in one variant,
 * the inspectorate. MarkForSending then writes to the SpecialDocumentSet rows behind a chosen set
 * of report rows.
 */
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTSpecialDocumentDAO : AbstractDAO<USMTSpecialDocumentView>
    {
        public USMTSpecialDocumentDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }
        public List<USMTSpecialDocumentView> GetAll(DateTime? startDate, DateTime? endDate, string Record_Id)
        {
            var start = DateHelper.StartOfDay(startDate);
            var end = DateHelper.EndOfDay(endDate);
            // The fragment is wrapped for a contains match, e.g. '123' becomes '%123%' and matches
            // Id 512345; blank input leaves the filter out of the SQL entirely.
            var recordId = !string.IsNullOrWhiteSpace(Record_Id) ? "%" + Record_Id + "%" : "";
            // A NULL bound is replaced by the row's own UsmtExportDate, so that side always holds;
            // a row with NULL UsmtExportDate never matches. A report row with several USMTErrorSet
            // rows is returned once per error.
            return _unitOfWork.ExecuteQuery<USMTSpecialDocumentView>
                (@"SELECT s.*, e.ErrorText, CONVERT(bigint, ss.UpdateTimestamp) AS SpecialDocumentTimestamp, ss.Id AS SpecialDocumentSet_Id, d.Status AS StatusDeleted, im.ResultText
                  FROM USMTReportFederalSpecialDocumentSet s 
                  LEFT JOIN USMTErrorSet e ON s.Id = e.RecordId 
                  LEFT JOIN SpecialDocumentSet ss ON ss.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, s.Id), 2, LEN(CONVERT(varchar, s.Id))-1))
                  LEFT JOIN USMTDeletedRecordsSet d on d.NumDocRegional = s.Id
                  LEFT JOIN USMTInformationMessageSet im on im.USMTDeletedRecords_Id = d.Id
                  WHERE s.UsmtExportDate BETWEEN ISNULL({0}, s.UsmtExportDate) AND ISNULL({1}, s.UsmtExportDate) " +
                    (!string.IsNullOrWhiteSpace(recordId) ? "AND CAST(s.Id AS nvarchar) LIKE {2}" : ""), start, end, recordId).ToList();
        }

        public List<USMTSpecialDocumentView> GetByInspectorateId(long inspectorate_Id, DateTime? startDate, DateTime? endDate, string Record_Id)
        {
            var start = DateHelper.StartOfDay(startDate);
            var end = DateHelper.EndOfDay(endDate);
            var recordId = !string.IsNullOrWhiteSpace(Record_Id) ? "%" + Record_Id + "%" : "";

            // Unlike GetAll, the deleted-record joins are absent, so StatusDeleted and ResultText
            // are not filled.
            return _unitOfWork.ExecuteQuery<USMTSpecialDocumentView>
                (@"SELECT s.*, e.ErrorText, CONVERT(bigint, ss.UpdateTimestamp) AS SpecialDocumentTimestamp, ss.Id AS SpecialDocumentSet_Id
                  FROM USMTReportFederalSpecialDocumentSet s 
                  LEFT JOIN USMTErrorSet e ON s.Id = e.RecordId 
                  LEFT JOIN SpecialDocumentSet ss ON ss.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, s.Id), 2, LEN(CONVERT(varchar, s.Id))-1))
                  WHERE s.Inspectorate_Id = {0} AND s.UsmtExportDate BETWEEN ISNULL({1}, s.UsmtExportDate) AND ISNULL({2}, s.UsmtExportDate) " +
                    (!string.IsNullOrWhiteSpace(recordId) ? "AND CAST(s.Id AS nvarchar) LIKE {3}" : ""), inspectorate_Id, start, end, recordId).ToList();
        }

        public void MarkForSending(List<USMTSpecialDocumentView> data)
        {
            foreach (var item in data)
            {
                // Rows with no matching SpecialDocumentSet are skipped; the update sets Number to
                // itself, so the row is written without any value changing.
                if (item.SpecialDocumentSet_Id.HasValue)
                    _unitOfWork.ExecuteCommand(@"UPDATE SpecialDocumentSet SET Number = Number WHERE Id = {0}", item.SpecialDocumentSet_Id.Value);
            }
            // SaveChanges runs once, after all items, and also runs for an empty list.
            _unitOfWork.SaveChanges();
        }
    }
}

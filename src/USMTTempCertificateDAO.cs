/*
 * Reads the federal temporary-certificate report table and links each row to a certificate through
 * two table functions, both called with null arguments. The person Id found there becomes
 * Operation_Id, which MarkForSending uses to write to PersonSet rows. RecordsWithoutConfirmation
 * counts report rows whose ConfirmStatus is outside 3 and 4.
 */
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTTempCertificateDAO : AbstractDAO<USMTTempCertificateView>
    {
        public USMTTempCertificateDAO(UnitOfWorkBase u)
            : base(u)
        {
        }
        public List<USMTTempCertificateView> GetAll(DateTime? startDate, DateTime? endDate, string Record_Id)
        {
            var start = DateHelper.StartOfDay(startDate);
            var end = DateHelper.EndOfDay(endDate);
            // A non-blank fragment becomes a contains pattern, e.g. '77' becomes '%77%'; a blank
            // one drops the LIKE clause, though the empty string is still passed as a parameter.
            var recordId = !string.IsNullOrWhiteSpace(Record_Id) ? "%" + Record_Id + "%" : "";
            // ISNULL prefers the fnUSMTReportFederalCertificate row and falls back to the
            // fnUSMTReportFederalTempCertificate one, for both the timestamp and the person Id.
            // PersonNumber is the report Id without its first character, e.g. 31005 gives 1005,
            // the same key both function joins use. A NULL date bound is replaced by the row's own
            // UsmtExportDate.
            return _unitOfWork.ExecuteQuery<USMTTempCertificateView>
                (@"SELECT c.*, e.ErrorText, ISNULL(t2.UpdateTimestamp, t3.UpdateTimestamp) AS CertificateTimestamp, CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id))-1)) AS PersonNumber,
                    ISNULL(t2.Person_Id, t3.Person_Id) AS Operation_Id, d.Status AS StatusDeleted, im.ResultText
                  FROM USMTReportFederalTempCertificateSet c 
                  LEFT JOIN USMTErrorSet e ON c.Id = e.RecordId 
                  LEFT JOIN dbo.fnUSMTReportFederalCertificate(null, null) t2 ON t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id)) - 1))
                  LEFT JOIN dbo.fnUSMTReportFederalTempCertificate(null, null) t3 ON t3.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id)) - 1))
                  LEFT JOIN USMTDeletedRecordsSet d on d.NumDocRegional = c.Id
                  LEFT JOIN USMTInformationMessageSet im on im.USMTDeletedRecords_Id = d.Id
                  WHERE c.UsmtExportDate BETWEEN ISNULL({0}, c.UsmtExportDate) AND ISNULL({1}, c.UsmtExportDate) " +
                    (!string.IsNullOrWhiteSpace(recordId) ? "AND CAST(c.Id AS nvarchar) LIKE {2}" : ""), start, end, recordId).ToList();
        }

        public List<USMTTempCertificateView> GetByInspectorateId(long inspectorate_Id, DateTime? startDate, DateTime? endDate, string Record_Id)
        {
            var start = DateHelper.StartOfDay(startDate);
            var end = DateHelper.EndOfDay(endDate);
            var recordId = !string.IsNullOrWhiteSpace(Record_Id) ? "%" + Record_Id + "%" : "";

            // Restricts to one inspectorate and leaves out the deleted-record joins, so
            // StatusDeleted and ResultText stay unfilled.
            return _unitOfWork.ExecuteQuery<USMTTempCertificateView>
                (@"SELECT c.*, e.ErrorText, ISNULL(t2.UpdateTimestamp, t3.UpdateTimestamp) AS CertificateTimestamp, CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id))-1)) AS PersonNumber,
                    ISNULL(t2.Person_Id, t3.Person_Id) AS Operation_Id
                  FROM USMTReportFederalTempCertificateSet c 
                  LEFT JOIN USMTErrorSet e ON c.Id = e.RecordId 
                  LEFT JOIN dbo.fnUSMTReportFederalCertificate(null, null) t2 ON t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id)) - 1))
                  LEFT JOIN dbo.fnUSMTReportFederalTempCertificate(null, null) t3 ON t3.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id)) - 1))
                  WHERE c.Inspectorate_Id = {0} AND c.UsmtExportDate BETWEEN ISNULL({1}, c.UsmtExportDate) AND ISNULL({2}, c.UsmtExportDate) " +
                    (!string.IsNullOrWhiteSpace(recordId) ? "AND CAST(c.Id AS nvarchar) LIKE {3}" : ""), inspectorate_Id, start, end, recordId).ToList();
        }

        public void MarkForSending(List<USMTTempCertificateView> data)
        {
            foreach (var item in data)
            {
                // Report rows with no person from either function are skipped; the update sets
                // Number to itself, writing the PersonSet row without changing it.
                if (item.Operation_Id.HasValue)
                    _unitOfWork.ExecuteCommand(@"UPDATE PersonSet SET Number = Number WHERE Id = {0}", item.Operation_Id.Value);
            }

            _unitOfWork.SaveChanges();
        }

        /// <summary>
        /// Колличество записей без подтверждения
        /// </summary>
        /// <returns>Колличество записей</returns>
        public int RecordsWithoutConfirmation()
        {
            // COUNT(ConfirmStatus) skips NULLs and NOT IN is never true for NULL, so NULL statuses
            // are not counted; an aggregate without GROUP BY returns one row, 0 when none match,
            // so First always finds it.
            return _unitOfWork.ExecuteQuery<int>(@"SELECT COUNT(ConfirmStatus) FROM USMTReportFederalTempCertificateSet WHERE ConfirmStatus NOT IN ({0},{1})",
                3,
                4)
                .First();
        }
        
    }
}

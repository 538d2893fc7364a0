/*
 * Reads exported certificate report rows with their error text and the linked person's update
 * timestamp and id. The unfiltered listing also adds deletion status, and a separate method
 * re-marks persons for sending. Each row's Id, minus its first character, is looked up in both the
 * certificate and the temporary certificate report functions, and the certificate match is
 * preferred. MarkForSending uses the Operation_Id these readers fill in, and
 * RecordsWithoutConfirmation counts rows not yet in confirm status 3 or 4.
 */
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTCertificateDAO : AbstractDAO<USMTCertificateView>
    {
        public USMTCertificateDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        /// <summary>
        /// PersonNumber is the Id with its first character removed, so 51234 gives 1234, and it is
        /// the key for both function joins. ISNULL takes the certificate function's timestamp and
        /// Person_Id first and uses the temporary one only when that is null, so Operation_Id is
        /// null when neither matches. Dates cover whole days, and a blank Record_Id drops the LIKE
        /// clause.
        /// </summary>
        public List<USMTCertificateView> GetAll(DateTime? startDate, DateTime? endDate, String Record_Id)
        {
            var startOfDayStartDate = DateHelper.StartOfDay(startDate);
            var endOfDayEndDate = DateHelper.EndOfDay(endDate);
            String xxRecord_Id = (!String.IsNullOrWhiteSpace(Record_Id)) ? "%" + Record_Id + "%" : "";
            return _unitOfWork.ExecuteQuery<USMTCertificateView>(@"SELECT c.*, e.ErrorText, CONVERT(bigint, ISNULL(t2.UpdateTimestamp, t3.UpdateTimestamp)) AS CertificateTimestamp, CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id))-1)) AS PersonNumber,
                        ISNULL(t2.Person_Id, t3.Person_Id) AS Operation_Id, d.Status AS StatusDeleted, im.ResultText                 
                  FROM USMTReportFederalCertificateSet c 
                  LEFT JOIN USMTErrorSet e ON c.Id = e.RecordId
                  LEFT JOIN dbo.fnUSMTReportFederalCertificate(null, null) t2 ON t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id)) - 1))
                  LEFT JOIN dbo.fnUSMTReportFederalTempCertificate(null, null) t3 ON t3.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id)) - 1))
                  LEFT JOIN USMTDeletedRecordsSet d on d.NumDocRegional = c.Id
                  LEFT JOIN USMTInformationMessageSet im on im.USMTDeletedRecords_Id = d.Id
                  WHERE c.UsmtExportDate BETWEEN ISNULL({0}, c.UsmtExportDate) AND ISNULL({1}, c.UsmtExportDate) " +
                                                (!String.IsNullOrWhiteSpace(xxRecord_Id) ? "AND CAST(c.Id AS nvarchar) LIKE {2}" : ""),
                                               startOfDayStartDate, endOfDayEndDate, xxRecord_Id).ToList();
        }

        /// <summary>
        /// Same as GetAll but for one inspectorate, without the deletion and message joins.
        /// </summary>
        public List<USMTCertificateView> GetByInspectorateId(long inspectorate_Id, DateTime? startDate, DateTime? endDate, String Record_Id)
        {
            var startOfDayStartDate = DateHelper.StartOfDay(startDate);
            var endOfDayEndDate = DateHelper.EndOfDay(endDate);
            String xxRecord_Id = (!String.IsNullOrWhiteSpace(Record_Id)) ? "%" + Record_Id + "%" : "";
            return _unitOfWork.ExecuteQuery<USMTCertificateView>(@"SELECT c.*, e.ErrorText, CONVERT(bigint, ISNULL(t2.UpdateTimestamp, t3.UpdateTimestamp)) AS CertificateTimestamp, CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id))-1)) AS PersonNumber,
                    ISNULL(t2.Person_Id, t3.Person_Id) AS Operation_Id  
                  FROM USMTReportFederalCertificateSet c 
                  LEFT JOIN USMTErrorSet e ON c.Id = e.RecordId
                  LEFT JOIN dbo.fnUSMTReportFederalCertificate(null, null) t2 ON t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id)) - 1))
                  LEFT JOIN dbo.fnUSMTReportFederalTempCertificate(null, null) t3 ON t3.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id)) - 1))
                  WHERE c.Inspectorate_Id = {0} AND c.UsmtExportDate BETWEEN ISNULL({1}, c.UsmtExportDate) AND ISNULL({2}, c.UsmtExportDate) " +
                                                (!String.IsNullOrWhiteSpace(xxRecord_Id) ? "AND CAST(c.Id AS nvarchar) LIKE {3}" : ""),
                                               inspectorate_Id, startOfDayStartDate, endOfDayEndDate, xxRecord_Id).ToList();
        }
        /// <summary>
        /// Touches each linked PersonSet row by setting Number to itself. Rows whose Operation_Id
        /// is null are skipped, and a single SaveChanges follows the loop.
        /// </summary>
        public void MarkForSending(List<USMTCertificateView> data)
        {
            foreach (var row in data)
            {
                if (row.Operation_Id.HasValue)
                {
                    _unitOfWork.ExecuteCommand("UPDATE PersonSet SET Number = Number WHERE Id = {0}", row.Operation_Id.Value);
                }
            }
            _unitOfWork.SaveChanges();
        }
        /// <summary>
        /// COUNT(ConfirmStatus) ignores null statuses, and NOT IN excludes them too, so only rows
        /// with a status other than 3 or 4 are counted.
        /// </summary>
        public int RecordsWithoutConfirmation()
        { 
            return _unitOfWork.ExecuteQuery<int>("SELECT COUNT(ConfirmStatus) FROM USMTReportFederalCertificateSet WHERE ConfirmStatus NOT IN ({0},{1})",
                3, 4).First();
        }
    }
}

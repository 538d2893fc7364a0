/*
 * Lists administrative-violation export records from USMTReportFederalAdministrativeViolationSet.
 * Each record is joined to its error text and to the operation row found from the record's Id, and
 * GetAll also joins deletion status and message text. Both list methods filter by an export-date
 * range, where a null bound leaves that side open, and optionally by a substring of the Id.
 * MarkForSending takes rows returned by these lists and issues an UPDATE on each linked operation
 * row, then saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Common;
using System.Data.Entity;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTAdministrativeViolationDAO : AbstractDAO<USMTAdministrativeViolationView>
    {
        public USMTAdministrativeViolationDAO(UnitOfWorkBase uow) : base(uow)
        {
        }

        public List<USMTAdministrativeViolationView> GetAll(DateTime? startDate, DateTime? endDate, string Record_Id)
        {
            DateTime? beginDate = DateHelper.StartOfDay(startDate);
            DateTime? finishDate = DateHelper.EndOfDay(endDate);
            // Wraps the text in % on both sides for a contains match; "123" becomes "%123%". A
            // blank input gives "", and then the LIKE clause below is not added.
            string record_Id = !String.IsNullOrWhiteSpace(Record_Id) ? "%" + Record_Id + "%" : "";
            
            // ISNULL turns a null bound into the row's own UsmtExportDate, so that side always
            // passes; rows with a NULL UsmtExportDate never satisfy BETWEEN. Each LEFT JOIN with
            // several matches, such as several error rows, repeats the record once per match.
            return _unitOfWork.ExecuteQuery<USMTAdministrativeViolationView>("SELECT a.*, e.ErrorText, CONVERT(bigint, oa.UpdateTimestamp) AS ViolationTimestamp, oa.Id AS AdministrativeViolation_Id, d.Status AS StatusDeleted, im.ResultText\n                  FROM USMTReportFederalAdministrativeViolationSet a \n                  LEFT JOIN USMTErrorSet e ON a.Id = e.RecordId\n                  LEFT JOIN OperationSet_AdministrativeViolation oa ON oa.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, a.Id), 2, LEN(CONVERT(varchar, a.Id))-1))\n                  LEFT JOIN USMTDeletedRecordsSet d on d.NumDocRegional = a.Id\n                  LEFT JOIN USMTInformationMessageSet im on im.USMTDeletedRecords_Id = d.Id\n                  WHERE a.UsmtExportDate BETWEEN ISNULL({0}, a.UsmtExportDate) AND ISNULL({1}, a.UsmtExportDate) " + (!String.IsNullOrWhiteSpace(record_Id) ? "AND CAST(a.Id AS nvarchar) LIKE {2}" : ""), beginDate, finishDate, record_Id).ToList();
        }

        public List<USMTAdministrativeViolationView> GetByInspectorateId(long inspectorate_Id, DateTime? startDate, DateTime? endDate, string Record_Id)
        {
            DateTime? beginDate = DateHelper.StartOfDay(startDate);
            DateTime? finishDate = DateHelper.EndOfDay(endDate);
            string record_Id = !String.IsNullOrWhiteSpace(Record_Id) ? "%" + Record_Id + "%" : "";

            // Same query with an inspectorate filter bound at {0}, which shifts the other
            // placeholders by one. It leaves out the deleted-record and message joins, so
            // StatusDeleted and ResultText are not selected here.
            return _unitOfWork.ExecuteQuery<USMTAdministrativeViolationView>("SELECT a.*, e.ErrorText, CONVERT(bigint, oa.UpdateTimestamp) AS ViolationTimestamp, oa.Id AS AdministrativeViolation_Id \n                  FROM USMTReportFederalAdministrativeViolationSet a \n                  LEFT JOIN USMTErrorSet e ON a.Id = e.RecordId\n                  LEFT JOIN OperationSet_AdministrativeViolation oa ON oa.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, a.Id), 2, LEN(CONVERT(varchar, a.Id))-1))\n                  WHERE a.Inspectorate_Id = {0} AND a.UsmtExportDate BETWEEN ISNULL({1}, a.UsmtExportDate) AND ISNULL({2}, a.UsmtExportDate) " + (!String.IsNullOrWhiteSpace(record_Id) ? "AND CAST(a.Id AS nvarchar) LIKE {3}" : ""), inspectorate_Id, beginDate, finishDate, record_Id).ToList();
        }

        public void MarkForSending(List<USMTAdministrativeViolationView> data)
        {
            foreach (var rec in data)
            {
                if (rec.AdministrativeViolation_Id != null)
                {
                    // Sets ArticleViolations_Id to itself, which leaves the value unchanged but
                    // still issues an update on that operation row.
                    _unitOfWork.ExecuteCommand("UPDATE OperationSet_AdministrativeViolation SET ArticleViolations_Id = ArticleViolations_Id WHERE Id = {0}", rec.AdministrativeViolation_Id.Value);
                }
            }
            // Runs once after the loop, even when the list was empty or no row had an
            // AdministrativeViolation_Id.
            _unitOfWork.SaveChanges();
        }
    }
}

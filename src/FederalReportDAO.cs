/*
 * Builds raw SQL reads over the federal report functions and status tables for six record kinds:
 * cars, temporary registrations, certificates, temporary certificates, administrative violations
 * and special documents. For each USMT kind there is a paged list and a matching count, both
 * filtered by a date range and an UpdateTimestamp floor, plus two queries over the stored *Set
 * rows. One set query filters on ConfirmStatus; the other selects stored rows that no longer have
 * a match in the report function. Every date range passes through DateHelper.StartOfDay and
 * EndOfDay before being bound. The plain Report* methods at the end return whole unpaged results
 * ordered by OperationDate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Common;
using System.Data.Entity;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Uses the base class's _unitOfWork for every query and keeps no state of its own, so one
    /// instance can serve any number of calls on the same unit of work.
    /// </summary>
    public class FederalReportDAO: AbstractDAO
    {
        public FederalReportDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Wraps query s in a ROW_NUMBER window ordered by sort and then Id, so rows with equal
        /// sort values still get a stable order. It keeps rows start+1 through start+limit, so
        /// start is a zero-based offset. For example, start 20 and limit 10 keep row numbers 21 to
        /// 30, and start 0 with limit 0 keeps no rows.
        /// </summary>
        public static string GetPaging(string s,int start,int limit,string sort)
        {
            // sort is pasted into the SQL text twice, once for numbering and once for the final
            // order. The placeholders inside s such as {0} survive, because string.Format does not
            // reparse inserted argument values, so ExecuteQuery can still bind them afterwards.
            return string.Format("select * from (select row_number() over(order by "+sort+", Id) as _pagenumber, t.* from ({0}) t) q where _pagenumber between {1} and {2} order by "+sort, s, start+1, start+limit);
        }

        /// <summary>
        /// The function's three arguments are bound to {0}, {1} and {2} and startTimestamp to {3}.
        /// A null startTimestamp becomes 0, which keeps every row with a non-negative
        /// UpdateTimestamp.
        /// </summary>
        public List<UsmtFederalCarView> UsmtReportFederalCar(DateTime? beginDate, DateTime? endDate, DateTime? archiveBeginDate, int topCount, long? startTimestamp, int startPosition)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            // Pages by UpdateTimestamp. With startPosition 0 and topCount 50 the caller gets rows
            // 1 to 50 in timestamp order, and the next call would pass startPosition 50.
            return _unitOfWork.ExecuteQuery<UsmtFederalCarView>(GetPaging("SELECT * FROM dbo.fnUSMTReportFederalCar ({0}, {1}, {2}) WHERE UpdateTimestamp >= {3}", startPosition, topCount, "UpdateTimestamp"), beginDate, endDate, archiveBeginDate, startTimestamp ?? 0).ToList();
        }

        /// <summary>
        /// Counts with UpdateTimestamp &gt; startTimestamp, while the list method uses &gt;=. Rows
        /// whose timestamp equals startTimestamp therefore appear in the list but not in this
        /// count.
        /// </summary>
        public int UsmtReportFederalCarCount(DateTime? beginDate, DateTime? endDate, DateTime? archiveBeginDate, long? startTimestamp)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            // COUNT(*) always yields exactly one row, so First() reads the total.
            return _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM dbo.fnUSMTReportFederalCar ({0}, {1}, {2}) WHERE UpdateTimestamp > {3}", beginDate, endDate, archiveBeginDate, startTimestamp ?? 0).First();
        }

        /// <summary>
        /// Rows whose ConfirmStatus is NULL are left out as well, since a &lt;&gt; comparison with
        /// NULL is not true in SQL.
        /// </summary>
        public List<USMTReportFederalCarSet> UsmtReportFederalUnconfirmedCars()
        {
            return _unitOfWork.ExecuteQuery<USMTReportFederalCarSet>("SELECT * FROM dbo.USMTReportFederalCarSet WHERE ConfirmStatus <> {0} and ConfirmStatus <> {1}", 3, 4).ToList();
        }

        public List<USMTReportFederalCarSet> GetAllUsmtReportFederalUnconfirmedCars()
        {
            // Picks stored rows that have ConfirmStatus 3 or a transfer date but no longer match
            // any row of the report function, called with all three arguments NULL. The match
            // drops the first digit of the stored Id's decimal text and compares the rest, as
            // bigint, to the function's Number column. For example, Id 71234 becomes 1234.
            return _unitOfWork.ExecuteQuery<USMTReportFederalCarSet>("SELECT * FROM dbo.USMTReportFederalCarSet t1 WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalCar (null, null, null) t2 WHERE t2.Number = CONVERT(bigint, SUBSTRING(CONVERT(varchar, t1.Id), 2, LEN(CONVERT(varchar, t1.Id))-1)))").ToList();
        }


        /// <summary>
        /// The third function argument here is Current.RegionCode rather than a caller-supplied
        /// date, and the count method passes the same value. Both must keep it for totals and pages
        /// to agree.
        /// </summary>
        public List<UsmtFederalTempRegView> UsmtReportFederalTempReg(DateTime? beginDate, DateTime? endDate, int topCount, long? startTimestamp, int startPosition)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            return _unitOfWork.ExecuteQuery<UsmtFederalTempRegView>(GetPaging("SELECT * FROM dbo.fnUSMTReportFederalTempReg ({0}, {1}, {2}) WHERE UpdateTimestamp >= {3}", startPosition, topCount, "UpdateTimestamp"), beginDate, endDate, Current.RegionCode, startTimestamp ?? 0).ToList();
        }

        /// <summary>
        /// Uses the same strict &gt; on the timestamp as the car count, unlike the &gt;= in the
        /// paged list.
        /// </summary>
        public int UsmtReportFederalTempRegCount(DateTime? beginDate, DateTime? endDate, long? startTimestamp)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            return _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM dbo.fnUSMTReportFederalTempReg ({0}, {1}, {2}) WHERE UpdateTimestamp > {3}", beginDate, endDate, Current.RegionCode, startTimestamp ?? 0).First();
        }

        public List<USMTReportFederalTempRegSet> UsmtReportFederalUnconfirmedTempRegistrations()
        {
            return _unitOfWork.ExecuteQuery<USMTReportFederalTempRegSet>("SELECT * FROM dbo.USMTReportFederalTempRegSet WHERE ConfirmStatus <> {0} and ConfirmStatus <> {1}", 3, 4).ToList();
        }

        public List<USMTReportFederalTempRegSet> GetAllUsmtReportFederalUnconfirmedTempRegistrations()
        {
            // Same reconciliation as for cars, but it matches on the function's Id column and
            // passes Current.RegionCode as the function's third argument.
            return _unitOfWork.ExecuteQuery<USMTReportFederalTempRegSet>("SELECT * FROM dbo.USMTReportFederalTempRegSet t1 WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalTempReg(null, null, {0}) t2 WHERE t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, t1.Id), 2, LEN(CONVERT(varchar, t1.Id))-1)))", Current.RegionCode).ToList();
        }


        /// <summary>
        /// The certificate function takes only two arguments, so startTimestamp moves to
        /// placeholder {2}.
        /// </summary>
        public List<UsmtFederalCertificateView> UsmtReportFederalCertificate(DateTime? beginDate, DateTime? endDate, int topCount, long? startTimestamp, int startPosition)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            return _unitOfWork.ExecuteQuery<UsmtFederalCertificateView>(GetPaging("SELECT * FROM dbo.fnUSMTReportFederalCertificate ({0}, {1}) WHERE UpdateTimestamp >= {2}", startPosition, topCount, "UpdateTimestamp"), beginDate, endDate, startTimestamp ?? 0).ToList();
        }

        public int UsmtReportFederalCertificateCount(DateTime? beginDate, DateTime? endDate, long? startTimestamp)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            return _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM dbo.fnUSMTReportFederalCertificate ({0}, {1}) WHERE UpdateTimestamp > {2}", beginDate, endDate, startTimestamp ?? 0).First();
        }

        public List<USMTReportFederalCertificateSet> UsmtReportFederalUnconfirmedCertificates()
        {
            return _unitOfWork.ExecuteQuery<USMTReportFederalCertificateSet>("SELECT * FROM dbo.USMTReportFederalCertificateSet WHERE ConfirmStatus <> {0} and ConfirmStatus <> {1}", 3, 4).ToList();
        }

        public List<USMTReportFederalCertificateSet> GetAllUsmtReportFederalUnconfirmedCertificates()
        {
            // Besides the ConfirmStatus or transfer-date test, a row is kept only if its
            // first-digit-stripped Id matches neither the temporary-certificate nor the
            // certificate function. It is also dropped if the temporary certificate set holds the
            // same Id with a later LastSuccessfulTransferDate. ISNULL maps a missing date to a
            // fixed early date, so a NULL on the other side never counts as later.
            return _unitOfWork.ExecuteQuery<USMTReportFederalCertificateSet>("SELECT * FROM dbo.USMTReportFederalCertificateSet t1 WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalTempCertificate(null, null) t2 WHERE t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, t1.Id), 2, LEN(CONVERT(varchar, t1.Id)) - 1))) AND NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalCertificate(null, null) t3 WHERE t3.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, t1.Id), 2, LEN(CONVERT(varchar, t1.Id)) - 1))) AND NOT EXISTS(SELECT * FROM dbo.USMTReportFederalTempCertificateSet t4 WHERE t4.Id = t1.Id AND ISNULL(t4.LastSuccessfulTransferDate, '19000101') > ISNULL(t1.LastSuccessfulTransferDate, '19000101'))").ToList();
        }

        /// <summary>
        /// Returns UsmtFederalCertificateView like the permanent certificate list, so both
        /// certificate kinds share one row shape.
        /// </summary>
        public List<UsmtFederalCertificateView> UsmtReportFederalTempCertificate(DateTime? beginDate, DateTime? endDate, int topCount, long? startTimestamp, int startPosition)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            return _unitOfWork.ExecuteQuery<UsmtFederalCertificateView>(GetPaging("SELECT * FROM dbo.fnUSMTReportFederalTempCertificate ({0}, {1}) WHERE UpdateTimestamp >= {2}", startPosition, topCount, "UpdateTimestamp"), beginDate, endDate, startTimestamp ?? 0).ToList();
        }

        public int UsmtReportFederalTempCertificateCount(DateTime? beginDate, DateTime? endDate, long? startTimestamp)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            return _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM dbo.fnUSMTReportFederalTempCertificate ({0}, {1}) WHERE UpdateTimestamp > {2}", beginDate, endDate, startTimestamp ?? 0).First();
        }

        public List<USMTReportFederalTempCertificateSet> UsmtReportFederalUnconfirmedTempCertificates()
        {
            return _unitOfWork.ExecuteQuery<USMTReportFederalTempCertificateSet>("SELECT * FROM dbo.USMTReportFederalTempCertificateSet WHERE ConfirmStatus <> {0} and ConfirmStatus <> {1}", 3, 4).ToList();
        }

        public List<USMTReportFederalTempCertificateSet> GetAllUsmtReportFederalUnconfirmedTempCertificates()
        {
            // Mirrors the certificate reconciliation with the two sets swapped. A temporary
            // certificate is dropped when the certificate set holds the same Id with a later
            // transfer date.
            return _unitOfWork.ExecuteQuery<USMTReportFederalTempCertificateSet>("SELECT * FROM dbo.USMTReportFederalTempCertificateSet t1 WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalTempCertificate(null, null) t2 WHERE t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, t1.Id), 2, LEN(CONVERT(varchar, t1.Id)) - 1))) AND NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalCertificate(null, null) t3 WHERE t3.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, t1.Id), 2, LEN(CONVERT(varchar, t1.Id)) - 1))) AND NOT EXISTS(SELECT * FROM dbo.USMTReportFederalCertificateSet t4 WHERE t4.Id = t1.Id AND ISNULL(t4.LastSuccessfulTransferDate, '19000101') > ISNULL(t1.LastSuccessfulTransferDate, '19000101'))").ToList();
        }


        public List<UsmtFederalAdministrativeViolationView> UsmtReportFederalAdministrativeViolation(DateTime? beginDate, DateTime? endDate, int topCount, long? startTimestamp, int startPosition)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            // Same paging pattern as certificates, with a two-argument function and startTimestamp
            // at {2}.
            return _unitOfWork.ExecuteQuery<UsmtFederalAdministrativeViolationView>(GetPaging("SELECT * FROM dbo.fnUSMTReportFederalAdministrativeViolation ({0}, {1}) WHERE UpdateTimestamp >= {2}", startPosition, topCount, "UpdateTimestamp"), beginDate, endDate, startTimestamp ?? 0).ToList();
        }

        public int UsmtReportFederalAdministrativeViolationCount(DateTime? beginDate, DateTime? endDate, long? startTimestamp)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            return _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM dbo.fnUSMTReportFederalAdministrativeViolation ({0}, {1}) WHERE UpdateTimestamp > {2}", beginDate, endDate, startTimestamp ?? 0).First();
        }

        public List<USMTReportFederalAdministrativeViolationSet> UsmtReportFederalUnconfirmedAdministrativeViolations()
        {
            return _unitOfWork.ExecuteQuery<USMTReportFederalAdministrativeViolationSet>("SELECT * FROM dbo.USMTReportFederalAdministrativeViolationSet WHERE ConfirmStatus <> {0} and ConfirmStatus <> {1}", 3, 4).ToList();
        }

        public List<USMTReportFederalAdministrativeViolationSet> GetAllUsmtReportFederalUnconfirmedAdministrativeViolations()
        {
            // Matches the first-digit-stripped Id against the function's Id, with both date
            // arguments NULL.
            return _unitOfWork.ExecuteQuery<USMTReportFederalAdministrativeViolationSet>("SELECT * FROM dbo.USMTReportFederalAdministrativeViolationSet t1 WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalAdministrativeViolation (null, null) t2 WHERE t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, t1.Id), 2, LEN(CONVERT(varchar, t1.Id)) - 1)))").ToList();
        }

        
        public List<UsmtFederalSpecialDocumentView> UsmtReportFederalSpecialDocument(DateTime? beginDate, DateTime? endDate, int topCount, long? startTimestamp, int startPosition)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            // Special documents follow the same two-argument pattern, with the same >= here and >
            // in the count.
            return _unitOfWork.ExecuteQuery<UsmtFederalSpecialDocumentView>(GetPaging("SELECT * FROM dbo.fnUSMTReportFederalSpecialDocument ({0}, {1}) WHERE UpdateTimestamp >= {2}", startPosition, topCount, "UpdateTimestamp"), beginDate, endDate, startTimestamp ?? 0).ToList();
        }

        public int UsmtReportFederalSpecialDocumentCount(DateTime? beginDate, DateTime? endDate, long? startTimestamp)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            return _unitOfWork.ExecuteQuery<int>("SELECT COUNT(*) FROM dbo.fnUSMTReportFederalSpecialDocument ({0}, {1}) WHERE UpdateTimestamp > {2}", beginDate, endDate, startTimestamp ?? 0).First();
        }

        public List<USMTReportFederalSpecialDocumentSet> UsmtReportFederalUnconfirmedSpecialDocuments()
        {
            return _unitOfWork.ExecuteQuery<USMTReportFederalSpecialDocumentSet>("SELECT * FROM dbo.USMTReportFederalSpecialDocumentSet WHERE ConfirmStatus <> {0} and ConfirmStatus <> {1}", 3, 4).ToList();
        }

        public List<USMTReportFederalSpecialDocumentSet> GetAllUsmtReportFederalUnconfirmedSpecialDocuments()
        {
            // Same single-function reconciliation as administrative violations.
            return _unitOfWork.ExecuteQuery<USMTReportFederalSpecialDocumentSet>("SELECT * FROM dbo.USMTReportFederalSpecialDocumentSet t1 WHERE (ConfirmStatus = 3 OR LastSuccessfulTransferDate IS NOT NULL) AND NOT EXISTS(SELECT * FROM dbo.fnUSMTReportFederalSpecialDocument(null, null) t2 WHERE t2.Id = CONVERT(bigint, SUBSTRING(CONVERT(varchar, t1.Id), 2, LEN(CONVERT(varchar, t1.Id)) - 1)))").ToList();
        }


        /// <summary>
        /// Unlike the USMT methods, the Report* methods have no timestamp floor and no paging; the
        /// whole range comes back sorted by OperationDate.
        /// </summary>
        public List<FederalCarView> ReportFederalCar(DateTime? beginDate, DateTime? endDate)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            return _unitOfWork.ExecuteQuery<FederalCarView>("SELECT * FROM dbo.fnReportFederalCar ({0}, {1}) ORDER BY OperationDate", beginDate, endDate).ToList();
        }

        public List<FederalSpecialDocumentView> ReportFederalSpecialDocument(DateTime? beginDate, DateTime? endDate)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            return _unitOfWork.ExecuteQuery<FederalSpecialDocumentView>("SELECT * FROM dbo.fnReportFederalSpecialDocument ({0}, {1}) ORDER BY OperationDate", beginDate, endDate).ToList();
        }

        public List<FederalAdministrativeViolationView> ReportFederalAdministrativeViolation(DateTime? beginDate, DateTime? endDate)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            return _unitOfWork.ExecuteQuery<FederalAdministrativeViolationView>("SELECT * FROM dbo.fnReportFederalAdministrativeViolation ({0}, {1}) ORDER BY OperationDate", beginDate, endDate).ToList();
        }

        public List<FederalCertificateView> ReportFederalCertificate(DateTime? beginDate, DateTime? endDate)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            return _unitOfWork.ExecuteQuery<FederalCertificateView>("SELECT * FROM dbo.fnReportFederalCertificate ({0}, {1}) ORDER BY OperationDate", beginDate, endDate).ToList();
        }

        public List<FederalCertificateView> ReportFederalTempCertificate(DateTime? beginDate, DateTime? endDate)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            return _unitOfWork.ExecuteQuery<FederalCertificateView>("SELECT * FROM dbo.fnReportFederalTempCertificate ({0}, {1}) ORDER BY OperationDate", beginDate, endDate).ToList();
        }

        /// <summary>
        /// Reads the time-resolution function but maps its rows onto FederalCertificateView, so the
        /// function's columns must match that type's properties.
        /// </summary>
        public List<FederalCertificateView> ReportFederalTimeResolution(DateTime? beginDate, DateTime? endDate)
        {
            beginDate = DateHelper.StartOfDay(beginDate);
            endDate = DateHelper.EndOfDay(endDate);

            return _unitOfWork.ExecuteQuery<FederalCertificateView>("SELECT * FROM dbo.fnReportFederalTimeResolution ({0}, {1}) ORDER BY OperationDate", beginDate, endDate).ToList();
        }

    }
}

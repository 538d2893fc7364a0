/*
 * Filters the vwUSMTError view, acts on rows a caller picked from the result, and switches a fixed
 * set of table triggers on and off. GetWithFilter turns boolean flags and an optional record-id
 * fragment into one WHERE clause run through _unitOfWork. MarkForSending and MarkForReset take a
 * list of view rows and branch on each row's TableName. The first touches the source row and
 * appends before/after timestamps to the matching USMTError; the second deletes a report row or
 * raises a flag. Both commit with a single SaveChanges after the loop. The trigger methods do not
 * use _unitOfWork: they send raw SQL over their own admin connection, gated by a platform option.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.Platform.Core;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Доступ к данным представления ошибок выгрузки
    /// </summary>
    public class USMTErrorViewDAO : AbstractDAO<USMTErrorView>
    {
        /// <summary>
        /// The unit of work is handed to the base DAO; every query, command and nested DAO in this
        /// class runs through it as _unitOfWork.
        /// </summary>
        public USMTErrorViewDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        /// <summary>
        /// Returns view rows for one inspectorate (or every inspectorate when inspectorate_id is
        /// null), narrowed by status flags, by two extra condition groups and by a substring match
        /// on RecordId; with every flag false and no RecordId, only the inspectorate condition
        /// applies.
        /// </summary>
        public List<USMTErrorView> GetWithFilter(long? inspectorate_id, bool corrected, bool resolved,
            bool markedForSending, bool withMshSearch, bool MarkedForResetSearch, bool DeleteSearchUnload, string RecordId)
        {
            // A non-blank RecordId becomes a LIKE pattern matching anywhere in the number, e.g.
            // "123" gives "%123%", which matches 51234; a null or blank value gives "", which
            // turns the LIKE clause off below.
            String RecordIdparam = String.IsNullOrWhiteSpace(RecordId) ? "" : "%" + RecordId + "%";
            // Stays null unless MarkedForResetSearch or DeleteSearchUnload is set; the query
            // builder treats null as "no extra condition group".
            string mark = null;
            // Holds USMTErrorStatus codes as strings so they can be joined straight into an IN
            // (...) list; each flag that is set adds one code.
            List<string> filter = new List<string>();
            if (corrected){
                filter.Add(((int)USMTError.USMTErrorStatus.corrected).ToString());
            }

            if (resolved){
                filter.Add(((int)USMTError.USMTErrorStatus.resolved).ToString());
            }

            if (markedForSending){
                filter.Add(((int)USMTError.USMTErrorStatus.markedForSending).ToString());
            }

            if (withMshSearch){
                filter.Add(((int)USMTError.USMTErrorStatus.withMsh).ToString());
            }

            // Rows with neither Status nor ConfirmStatus set; this group is not tied to
            // Operation_Id.
            if (MarkedForResetSearch)
            {
                mark = "(Status IS NULL AND ConfirmStatus IS NULL) ";
            }

            // When both mark flags are set, the second group is appended with OR, giving "(Status
            // IS NULL AND ConfirmStatus IS NULL) OR (Operation_Id IS NULL AND ConfirmStatus IS NOT
            // NULL)".
            if (DeleteSearchUnload){
                if (string.IsNullOrEmpty(mark)){
                    mark = "(Operation_Id IS NULL AND ConfirmStatus IS NOT NULL) ";
                }
                else{
                    mark += "OR (Operation_Id IS NULL AND ConfirmStatus IS NOT NULL) ";
                }
            }
            // Null, not an empty string, when no status flag is set, so the query below can skip
            // the IN clause; an empty IN () would be invalid SQL.
            string statuses = filter.Count > 0 ? string.Join(",", filter) : null;

            // With statuses, the clause is "AND (Status IN (...) AND Operation_Id IS NOT NULL OR
            // mark)": AND binds tighter than OR, so a row passes when it has a listed status and
            // an operation, or when it meets a mark group. Without statuses it is "AND (mark)" or
            // nothing. ISNULL({0}, Inspectorate_Id) makes a null id compare the column with
            // itself, so rows whose Inspectorate_Id is NULL still drop out. {1} is always passed
            // but only used when the LIKE is added.
            return _unitOfWork.ExecuteQuery<USMTErrorView>(
                "SELECT * FROM vwUSMTError WHERE Inspectorate_Id = ISNULL({0}, Inspectorate_Id) " +
                (statuses != null
                    ? " AND (Status IN (" + statuses + ") AND Operation_Id IS NOT NULL " + (mark != null ? "OR " + mark : "") + ")"
                    : (mark != null ? "AND (" + mark + ")" : "")) +
                (!string.IsNullOrWhiteSpace(RecordIdparam)?" AND CAST(RecordId AS nvarchar) LIKE {1}":"")
                ,
                new object[] { inspectorate_id, RecordIdparam })
                .ToList();
        }

        /// <summary>
        /// For each picked row that has a RecordId, it updates the source row in the table named by
        /// TableName without changing its values. It appends the send time plus the UpdateTimestamp
        /// read before and after that update to the USMTError's ErrorText, then sets its status to
        /// markedForSending. All entity changes are saved together at the end.
        /// </summary>
        public void MarkForSending(List<USMTErrorView> data)
        {
            foreach (USMTErrorView item in data)
            {
                // Loads the tracked USMTError entity by the view row's Id; its ErrorText and
                // Status are what the loop changes and SaveChanges persists.
                var itemInDb = new USMTErrorDAO(_unitOfWork).GetById(item.Id);
                // Rows without a RecordId are skipped entirely: no text is added and the status is
                // left unchanged.
                if (item.RecordId.HasValue)
                {
                    // Drops the first decimal digit of RecordId before using it as a key, e.g.
                    // 31234 becomes "1234" and then 1234. A one-digit RecordId leaves an empty
                    // string, which long.Parse rejects with a FormatException. MarkForReset uses
                    // the full RecordId instead.
                    long RecordId = long.Parse(item.RecordId.Value.ToString().Substring(1, item.RecordId.Value.ToString().Length - 1));
                    // An unrecognised TableName matches no case, so nothing is appended, but the
                    // status is still set to markedForSending after the switch.
                    switch (item.TableName)
                    {
                        case "Car":
                            // Reads the row's UpdateTimestamp as bigint; an empty result writes an
                            // empty timestamp into the text instead of failing.
                            var carTimestamp = _unitOfWork.ExecuteQuery<USMTCarView>("SELECT TOP(1) CONVERT(bigint, car.UpdateTimestamp) AS CarTimestamp from CarSet car WHERE car.Number = {0}", RecordId).ToList();
                            // Each case builds the text in the same order: " Отправка <now>
                            // Timestamp <old>", then "; Timestamp_New <new>". The two values show
                            // whether the no-op update moved the timestamp.
                            itemInDb.ErrorText += " Отправка " + System.DateTime.Now + " Timestamp " + (carTimestamp.Count > 0 ? carTimestamp.FirstOrDefault().CarTimestamp.ToString() : "");
                            // Update UpdateTimestamp в CarSet
                            _unitOfWork.ExecuteCommand("UPDATE CarSet SET Number = Number WHERE Number = {0}", RecordId);
                            // Re-reads the timestamp after the self-assigning UPDATE so the new
                            // value can be compared with the one logged above.
                            carTimestamp = _unitOfWork.ExecuteQuery<USMTCarView>("SELECT TOP(1) CONVERT(bigint, car.UpdateTimestamp) AS CarTimestamp from CarSet car WHERE car.Number = {0}", RecordId).ToList();
                            itemInDb.ErrorText += "; Timestamp_New " + (carTimestamp.Count > 0 ? carTimestamp.FirstOrDefault().CarTimestamp.ToString() : "");
                            break;
                        // Same before/update/after sequence on the violation row, keyed by the
                        // trimmed RecordId; the self-assignment of ArticleViolations_Id leaves the
                        // data as it was.
                        case "AdmViolation":
                            var violationTimestamp = _unitOfWork.ExecuteQuery<USMTAdministrativeViolationView>("SELECT TOP(1) CONVERT(bigint, oa.UpdateTimestamp) AS ViolationTimestamp FROM OperationSet_AdministrativeViolation as oa WHERE oa.Id = {0}", RecordId).ToList();
                            itemInDb.ErrorText += " Отправка " + System.DateTime.Now + " Timestamp " + (violationTimestamp.Count > 0 ? violationTimestamp.FirstOrDefault().ViolationTimestamp.ToString() : "");
                            _unitOfWork.ExecuteCommand("UPDATE OperationSet_AdministrativeViolation SET ArticleViolations_Id = ArticleViolations_Id WHERE Id = {0}", RecordId);
                            // Update UpdateTimestamp в OperationSet_AdministrativeViolation
                            violationTimestamp = _unitOfWork.ExecuteQuery<USMTAdministrativeViolationView>("SELECT TOP(1) CONVERT(bigint, oa.UpdateTimestamp) AS ViolationTimestamp FROM OperationSet_AdministrativeViolation as oa WHERE oa.Id = {0}", RecordId).ToList();
                            itemInDb.ErrorText += "; Timestamp_New " + (violationTimestamp.Count > 0 ? violationTimestamp.FirstOrDefault().ViolationTimestamp.ToString() : "");
                            break;
                        case "Certificate":
                            {
                                // Unlike the other cases, this looks up PersonSet by the row's
                                // Operation_Id, not by the trimmed RecordId, so a null
                                // Operation_Id matches no row and both timestamps come out empty.
                                var certificateTimestamp = _unitOfWork.ExecuteQuery<USMTCertificateView>("SELECT TOP(1) CONVERT(bigint, co.UpdateTimestamp) AS CertificateTimestamp FROM PersonSet as co WHERE co.Id = {0}", item.Operation_Id).ToList();
                                itemInDb.ErrorText += " Отправка " + System.DateTime.Now + " Timestamp " + (certificateTimestamp.Count > 0 ? certificateTimestamp.FirstOrDefault().CertificateTimestamp.ToString() : "");
                                _unitOfWork.ExecuteCommand("UPDATE PersonSet SET Number = Number WHERE Id = {0}", item.Operation_Id);
                                certificateTimestamp = _unitOfWork.ExecuteQuery<USMTCertificateView>("SELECT TOP(1) CONVERT(bigint, co.UpdateTimestamp) AS CertificateTimestamp FROM PersonSet as co WHERE co.Id = {0}", item.Operation_Id).ToList();
                                itemInDb.ErrorText += "; Timestamp_New " + (certificateTimestamp.Count > 0 ? certificateTimestamp.FirstOrDefault().CertificateTimestamp.ToString() : "");
                            }
                            break;
                        // Runs the same PersonSet statements as "Certificate", keyed by
                        // Operation_Id; the braces keep the two certificateTimestamp variables in
                        // separate scopes.
                        case "TempCertificate":
                            {
                                var certificateTimestamp = _unitOfWork.ExecuteQuery<USMTCertificateView>("SELECT TOP(1) CONVERT(bigint, co.UpdateTimestamp) AS CertificateTimestamp FROM PersonSet as co WHERE co.Id = {0}", item.Operation_Id).ToList();
                                itemInDb.ErrorText += " Отправка " + System.DateTime.Now + " Timestamp " + (certificateTimestamp.Count > 0 ? certificateTimestamp.FirstOrDefault().CertificateTimestamp.ToString() : "");
                                _unitOfWork.ExecuteCommand("UPDATE PersonSet SET Number = Number WHERE Id = {0}", item.Operation_Id);
                                certificateTimestamp = _unitOfWork.ExecuteQuery<USMTCertificateView>("SELECT TOP(1) CONVERT(bigint, co.UpdateTimestamp) AS CertificateTimestamp FROM PersonSet as co WHERE co.Id = {0}", item.Operation_Id).ToList();
                                itemInDb.ErrorText += "; Timestamp_New " + (certificateTimestamp.Count > 0 ? certificateTimestamp.FirstOrDefault().CertificateTimestamp.ToString() : "");
                            }
                            break;
                        case "SpecialDocument":
                            // SpecialDocumentSet is keyed by Id and touched through its Number
                            // column, using the trimmed RecordId as in the Car and violation
                            // cases.
                            var specialDocumentTimestamp = _unitOfWork.ExecuteQuery<USMTSpecialDocumentView>("SELECT TOP(1) CONVERT(bigint, ss.UpdateTimestamp) AS SpecialDocumentTimestamp FROM SpecialDocumentSet ss WHERE ss.Id = {0}", RecordId).ToList();
                            itemInDb.ErrorText += " Отправка " + System.DateTime.Now + " Timestamp " + (specialDocumentTimestamp.Count > 0 ? specialDocumentTimestamp.FirstOrDefault().SpecialDocumentTimestamp.ToString() : "");
                            _unitOfWork.ExecuteCommand("UPDATE SpecialDocumentSet SET Number = Number WHERE Id = {0}", RecordId);
                            specialDocumentTimestamp = _unitOfWork.ExecuteQuery<USMTSpecialDocumentView>("SELECT TOP(1) CONVERT(bigint, ss.UpdateTimestamp) AS SpecialDocumentTimestamp FROM SpecialDocumentSet ss WHERE ss.Id = {0}", RecordId).ToList();
                            itemInDb.ErrorText += "; Timestamp_New " + (specialDocumentTimestamp.Count > 0 ? specialDocumentTimestamp.FirstOrDefault().SpecialDocumentTimestamp.ToString() : "");
                            break;
                        case "TempReg":
                            // The query aliases the timestamp as CarTimestamp because that is the
                            // property USMTTempRegView exposes; the row is touched by rewriting
                            // GRZNumber.
                            var tempRegTimestamp = _unitOfWork.ExecuteQuery<USMTTempRegView>("SELECT TOP(1) CONVERT(bigint, car.UpdateTimestamp) AS CarTimestamp FROM OperationSet_TempRegistrationOperation car WHERE car.Id = {0}", RecordId).ToList();
                            itemInDb.ErrorText += " Отправка " + System.DateTime.Now + " Timestamp " + (tempRegTimestamp.Count > 0 ? tempRegTimestamp.FirstOrDefault().CarTimestamp.ToString() : "");
                            _unitOfWork.ExecuteCommand("UPDATE OperationSet_TempRegistrationOperation SET GRZNumber = GRZNumber WHERE Id = {0}", RecordId);
                            tempRegTimestamp = _unitOfWork.ExecuteQuery<USMTTempRegView>("SELECT TOP(1) CONVERT(bigint, car.UpdateTimestamp) AS CarTimestamp FROM OperationSet_TempRegistrationOperation car WHERE car.Id = {0}", RecordId).ToList();
                            itemInDb.ErrorText += "; Timestamp_New " + (tempRegTimestamp.Count > 0 ? tempRegTimestamp.FirstOrDefault().CarTimestamp.ToString() : "");
                            break;
                    }
                    // Set for every row that has a RecordId, whatever the switch did.
                    itemInDb.Status = (int)USMTError.USMTErrorStatus.markedForSending;
                }
            }
            // One save covers the ErrorText and Status changes of all rows in the list.
            _unitOfWork.SaveChanges();
        }

        /// <summary>
        /// For each picked row that has a RecordId and a known TableName, it deletes the report
        /// entity whose key is the full RecordId when Operation_Id is set. Otherwise it raises the
        /// returned flag and deletes nothing. Deletions are saved together at the end. It returns
        /// true if at least one such row had no Operation_Id, e.g. one row of each kind gives one
        /// delete and true; an empty list gives false.
        /// </summary>
        public Boolean MarkForReset(List<USMTErrorView> data)
        {
            Boolean isAssignBack = false;
            foreach (USMTErrorView item in data)
            {
                var itemInDb = new USMTErrorDAO(_unitOfWork).GetById(item.Id);
                // Rows without a RecordId are ignored and cannot set the flag; an unknown
                // TableName is ignored as well.
                if (item.RecordId.HasValue)
                {
                    switch (item.TableName)
                    {
                        case "Car":
                            // Each case has the same shape and differs only in the report entity
                            // type whose row is deleted.
                            if (item.Operation_Id != null)
                            {
                                // Keyed by the untrimmed RecordId, unlike MarkForSending, which
                                // strips its first digit.
                                new AbstractDAO<USMTReportFederalCarSet>(_unitOfWork).Delete(item.RecordId.Value);
                            }
                            else
                            {
                                // Only records the condition for the caller; the loop continues
                                // with the remaining rows.
                                isAssignBack = true;
                            }
                            break;
                        case "AdmViolation":
                            if (item.Operation_Id != null)
                            {
                                new AbstractDAO<USMTReportFederalAdministrativeViolationSet>(_unitOfWork).Delete(item.RecordId.Value);
                            }
                            else
                            {
                                isAssignBack = true;
                            }
                            break;
                        case "Certificate":
                            if (item.Operation_Id != null)
                            {
                                new AbstractDAO<USMTReportFederalCertificateSet>(_unitOfWork).Delete(item.RecordId.Value);
                            }
                            else
                            {
                                isAssignBack = true;
                            }
                            break;
                        case "TempCertificate":
                            if (item.Operation_Id != null)
                            {
                                new AbstractDAO<USMTReportFederalTempCertificateSet>(_unitOfWork).Delete(item.RecordId.Value);
                            }
                            else
                            {
                                isAssignBack = true;
                            }
                            break;
                        case "SpecialDocument":
                            if (item.Operation_Id != null)
                            {
                                new AbstractDAO<USMTReportFederalSpecialDocumentSet>(_unitOfWork).Delete(item.RecordId.Value);
                            }
                            else
                            {
                                isAssignBack = true;
                            }
                            break;
                        case "TempReg":
                            if (item.Operation_Id != null)
                            {
                                new AbstractDAO<USMTReportFederalTempRegSet>(_unitOfWork).Delete(item.RecordId.Value);
                            }
                            else
                            {
                                isAssignBack = true;
                            }
                            break;
                    }
                }
            }
            // The deletions queued by the AbstractDAO instances are committed here in one save,
            // since they share _unitOfWork.
            _unitOfWork.SaveChanges();
            return isAssignBack;
        }
        /// <summary>
        /// Enables the 20 triggers listed in the SQL: four for each of CarSet,
        /// OperationSet_AdministrativeViolation, OperationSet_CommonCertificateOperation,
        /// SpecialDocumentSet and OperationSet_TempRegistrationOperation. The list is the same one
        /// DisableTrigger turns off. Nothing happens unless platform option 45 exists and its
        /// ValueData is exactly "1".
        /// </summary>
        public void EnableTrigger()
        {
            // A missing option returns null here and the method does nothing; any other ValueData,
            // including "0", "true" or " 1", also does nothing.
            var isTriggerOK = new PlatformOptionDAO(_unitOfWork).GetByOptionTypeId(45);
            if (isTriggerOK != null)
            {
                if (isTriggerOK.ValueData == "1")
                {
                    // Wraps the database name in brackets and doubles any "]" inside, e.g. "db]x"
                    // becomes "[db]]x]"; a null name gives "[]".
                    string databaseName = "[" + (Current.DatabaseName ?? "").Replace("]", "]]") + "]";
                    // Uses its own SqlConnection built from the admin connection string rather
                    // than _unitOfWork, so these statements are not part of the unit of work's
                    // SaveChanges.
                    SqlConnection conn = new SqlConnection(UnitOfWorkBase.BuildAdminConnectionString());
                    conn.Open();
                    // Each ENABLE is guarded by a sysobjects lookup for a trigger (xtype 'TR') of
                    // that name, so a trigger that does not exist is skipped instead of stopping
                    // the batch; the whole list runs as one batch in a single ExecuteNonQuery.
                    new SqlCommand(
                        String.Format(
                            "if exists (select * from dbo.sysobjects where Name = N'CarSet_log_insert' and xtype = 'TR')" +
                            "ENABLE TRIGGER {0}.CarSet_log_insert ON {0}.dbo.CarSet;" +
                            "if exists (select * from dbo.sysobjects where Name = N'CarSet_log_delete' and xtype = 'TR')" +
                            "  ENABLE TRIGGER {0}.CarSet_log_delete ON {0}.dbo.CarSet; " +
                            "if exists (select * from dbo.sysobjects where Name = N'CarSet_log_update' and xtype = 'TR')" +
                            "  ENABLE TRIGGER {0}.CarSet_log_update ON {0}.dbo.CarSet; " +
                            "if exists (select * from dbo.sysobjects where Name = N'DeleteRecordCarSet' and xtype = 'TR')" +
                            "  ENABLE TRIGGER {0}.DeleteRecordCarSet ON {0}.dbo.CarSet;" +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_AdministrativeViolation_log_insert' and xtype = 'TR')" +
                            "  ENABLE TRIGGER {0}.OperationSet_AdministrativeViolation_log_insert ON {0}.dbo.OperationSet_AdministrativeViolation; " +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_AdministrativeViolation_log_delete' and xtype = 'TR')" +
                            "  ENABLE TRIGGER {0}.OperationSet_AdministrativeViolation_log_delete ON {0}.dbo.OperationSet_AdministrativeViolation; " +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_AdministrativeViolation_log_update' and xtype = 'TR')" +
                            "  ENABLE TRIGGER {0}.OperationSet_AdministrativeViolation_log_update ON {0}.dbo.OperationSet_AdministrativeViolation;" +
                            "if exists (select * from dbo.sysobjects where Name = N'DeleteRecordOperationSet_AdministrativeViolation' and xtype = 'TR')" +
                            "  ENABLE TRIGGER {0}.DeleteRecordOperationSet_AdministrativeViolation ON {0}.dbo.OperationSet_AdministrativeViolation;" +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_CommonCertificateOperation_log_insert' and xtype = 'TR')" +
                            "  ENABLE TRIGGER {0}.OperationSet_CommonCertificateOperation_log_insert ON {0}.dbo.OperationSet_CommonCertificateOperation; " +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_CommonCertificateOperation_log_delete' and xtype = 'TR')" +
                            "  ENABLE TRIGGER {0}.OperationSet_CommonCertificateOperation_log_delete ON {0}.dbo.OperationSet_CommonCertificateOperation; " +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_CommonCertificateOperation_log_update' and xtype = 'TR')" +
                            "  ENABLE TRIGGER {0}.OperationSet_CommonCertificateOperation_log_update ON {0}.dbo.OperationSet_CommonCertificateOperation;" +
                            "if exists (select * from dbo.sysobjects where Name = N'DeleteRecordOperationSet_CommonCertificateOperation' and xtype = 'TR')" +
                            "   ENABLE TRIGGER {0}.DeleteRecordOperationSet_CommonCertificateOperation ON {0}.dbo.OperationSet_CommonCertificateOperation;" +
                            "if exists (select * from dbo.sysobjects where Name = N'SpecialDocumentSet_log_insert' and xtype = 'TR')" +
                            "  ENABLE TRIGGER {0}.SpecialDocumentSet_log_insert ON {0}.dbo.SpecialDocumentSet;" +
                            "  if exists (select * from dbo.sysobjects where Name = N'SpecialDocumentSet_log_delete' and xtype = 'TR')" +
                            "  ENABLE TRIGGER {0}.SpecialDocumentSet_log_delete ON {0}.dbo.SpecialDocumentSet;" +
                            "if exists (select * from dbo.sysobjects where Name = N'SpecialDocumentSet_log_update' and xtype = 'TR')" +
                            "   ENABLE TRIGGER {0}.SpecialDocumentSet_log_update ON {0}.dbo.SpecialDocumentSet; " +
                            "if exists (select * from dbo.sysobjects where Name = N'DeleteRecordSpecialDocumentSet' and xtype = 'TR')" +
                            "  ENABLE TRIGGER {0}.DeleteRecordSpecialDocumentSet ON {0}.dbo.SpecialDocumentSet;" +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_TempRegistrationOperation_log_insert' and xtype = 'TR')" +
                            "  ENABLE TRIGGER {0}.OperationSet_TempRegistrationOperation_log_insert ON {0}.dbo.OperationSet_TempRegistrationOperation; " +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_TempRegistrationOperation_log_delete' and xtype = 'TR')" +
                            "   ENABLE TRIGGER {0}.OperationSet_TempRegistrationOperation_log_delete ON {0}.dbo.OperationSet_TempRegistrationOperation; " +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_TempRegistrationOperation_log_update' and xtype = 'TR')" +
                            "  ENABLE TRIGGER {0}.OperationSet_TempRegistrationOperation_log_update ON {0}.dbo.OperationSet_TempRegistrationOperation; " +
                            "if exists (select * from dbo.sysobjects where Name = N'DeleteRecordOperationSet_TempRegistrationOperation' and xtype = 'TR')" +
                            "ENABLE TRIGGER {0}.DeleteRecordOperationSet_TempRegistrationOperation ON {0}.dbo.OperationSet_TempRegistrationOperation;",
                            databaseName), conn).ExecuteNonQuery();
                    // Closes the connection after a successful batch; if ExecuteNonQuery throws,
                    // this line is not reached.
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Mirror of EnableTrigger: the same option check, database quoting, admin connection and
        /// list of 20 triggers, with DISABLE in place of ENABLE.
        /// </summary>
        public void DisableTrigger()
        {
            // The same option 45 and exact "1" check as EnableTrigger, so both methods act
            // together or not at all.
            var isTriggerOK = new PlatformOptionDAO(_unitOfWork).GetByOptionTypeId(45);
            if (isTriggerOK != null)
            {
                if (isTriggerOK.ValueData == "1")
                {
                    // Quoted the same way as in EnableTrigger, so both methods address the same
                    // database name.
                    string databaseName = "[" + (Current.DatabaseName ?? "").Replace("]", "]]") + "]";
                    SqlConnection conn = new SqlConnection(UnitOfWorkBase.BuildAdminConnectionString());
                    conn.Open();
                    // Each statement disables one trigger only if a trigger of that name exists,
                    // so the batch runs on databases where some of the 20 are absent.
                    new SqlCommand(
                        String.Format(
                            "if exists (select * from dbo.sysobjects where Name = N'CarSet_log_insert' and xtype = 'TR')" +
                            "DISABLE TRIGGER {0}.CarSet_log_insert ON {0}.dbo.CarSet;" +
                            "if exists (select * from dbo.sysobjects where Name = N'CarSet_log_delete' and xtype = 'TR')" +
                            "  DISABLE TRIGGER {0}.CarSet_log_delete ON {0}.dbo.CarSet; " +
                            "if exists (select * from dbo.sysobjects where Name = N'CarSet_log_update' and xtype = 'TR')" +
                            "  DISABLE TRIGGER {0}.CarSet_log_update ON {0}.dbo.CarSet; " +
                            "if exists (select * from dbo.sysobjects where Name = N'DeleteRecordCarSet' and xtype = 'TR')" +
                            "  DISABLE TRIGGER {0}.DeleteRecordCarSet ON {0}.dbo.CarSet;" +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_AdministrativeViolation_log_insert' and xtype = 'TR')" +
                            "  DISABLE TRIGGER {0}.OperationSet_AdministrativeViolation_log_insert ON {0}.dbo.OperationSet_AdministrativeViolation; " +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_AdministrativeViolation_log_delete' and xtype = 'TR')" +
                            "  DISABLE TRIGGER {0}.OperationSet_AdministrativeViolation_log_delete ON {0}.dbo.OperationSet_AdministrativeViolation; " +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_AdministrativeViolation_log_update' and xtype = 'TR')" +
                            "  DISABLE TRIGGER {0}.OperationSet_AdministrativeViolation_log_update ON {0}.dbo.OperationSet_AdministrativeViolation;" +
                            "if exists (select * from dbo.sysobjects where Name = N'DeleteRecordOperationSet_AdministrativeViolation' and xtype = 'TR')" +
                            "  DISABLE TRIGGER {0}.DeleteRecordOperationSet_AdministrativeViolation ON {0}.dbo.OperationSet_AdministrativeViolation;" +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_CommonCertificateOperation_log_insert' and xtype = 'TR')" +
                            "  DISABLE TRIGGER {0}.OperationSet_CommonCertificateOperation_log_insert ON {0}.dbo.OperationSet_CommonCertificateOperation; " +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_CommonCertificateOperation_log_delete' and xtype = 'TR')" +
                            "  DISABLE TRIGGER {0}.OperationSet_CommonCertificateOperation_log_delete ON {0}.dbo.OperationSet_CommonCertificateOperation; " +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_CommonCertificateOperation_log_update' and xtype = 'TR')" +
                            "  DISABLE TRIGGER {0}.OperationSet_CommonCertificateOperation_log_update ON {0}.dbo.OperationSet_CommonCertificateOperation;" +
                            "if exists (select * from dbo.sysobjects where Name = N'DeleteRecordOperationSet_CommonCertificateOperation' and xtype = 'TR')" +
                            "   DISABLE TRIGGER {0}.DeleteRecordOperationSet_CommonCertificateOperation ON {0}.dbo.OperationSet_CommonCertificateOperation;" +
                            "if exists (select * from dbo.sysobjects where Name = N'SpecialDocumentSet_log_insert' and xtype = 'TR')" +
                            "  DISABLE TRIGGER {0}.SpecialDocumentSet_log_insert ON {0}.dbo.SpecialDocumentSet;" +
                            "  if exists (select * from dbo.sysobjects where Name = N'SpecialDocumentSet_log_delete' and xtype = 'TR')" +
                            "  DISABLE TRIGGER {0}.SpecialDocumentSet_log_delete ON {0}.dbo.SpecialDocumentSet;" +
                            "if exists (select * from dbo.sysobjects where Name = N'SpecialDocumentSet_log_update' and xtype = 'TR')" +
                            "   DISABLE TRIGGER {0}.SpecialDocumentSet_log_update ON {0}.dbo.SpecialDocumentSet; " +
                            "if exists (select * from dbo.sysobjects where Name = N'DeleteRecordSpecialDocumentSet' and xtype = 'TR')" +
                            "  DISABLE TRIGGER {0}.DeleteRecordSpecialDocumentSet ON {0}.dbo.SpecialDocumentSet;" +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_TempRegistrationOperation_log_insert' and xtype = 'TR')" +
                            "  DISABLE TRIGGER {0}.OperationSet_TempRegistrationOperation_log_insert ON {0}.dbo.OperationSet_TempRegistrationOperation; " +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_TempRegistrationOperation_log_delete' and xtype = 'TR')" +
                            "   DISABLE TRIGGER {0}.OperationSet_TempRegistrationOperation_log_delete ON {0}.dbo.OperationSet_TempRegistrationOperation; " +
                            "if exists (select * from dbo.sysobjects where Name = N'OperationSet_TempRegistrationOperation_log_update' and xtype = 'TR')" +
                            "  DISABLE TRIGGER {0}.OperationSet_TempRegistrationOperation_log_update ON {0}.dbo.OperationSet_TempRegistrationOperation; " +
                            "if exists (select * from dbo.sysobjects where Name = N'DeleteRecordOperationSet_TempRegistrationOperation' and xtype = 'TR')" +
                            "DISABLE TRIGGER {0}.DeleteRecordOperationSet_TempRegistrationOperation ON {0}.dbo.OperationSet_TempRegistrationOperation;",
                            databaseName), conn).ExecuteNonQuery();
                    // Closes the connection after a successful batch; if ExecuteNonQuery throws,
                    // this line is not reached.
                    conn.Close();
                }
            }
        }
    }
}

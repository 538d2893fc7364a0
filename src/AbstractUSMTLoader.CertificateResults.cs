/*
 * Applies confirmation results from a USMT session to certificate records. Each kind-1 result row
 * yields a numeric record id and a status, and only error or OK statuses are processed. On
 * success, the certificate gets a transfer date and, if it was edited, its pending "_new" values
 * become the live values. On error, one USMTError row per certificate is created or refreshed,
 * with messages collected from kind-2 result rows. Changes are saved after each certificate is
 * handled.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public abstract partial class AbstractUSMTLoader
    {
        #region Обновление реэстра Приложения

        /// <summary>
        /// The connection and session id are only passed through to GetResults. The unit of work
        /// handles entity lookup, insertion and saving.
        /// </summary>
        private void UpdateUSMTCertificate(UnitOfWorkPlatform uow, SqlConnection connection, Guid sessionId)
        {
            foreach (object[] item in GetResults(connection, sessionId, 1))
            {

                // A null id becomes an empty string, and every non-digit character is stripped, so
                // "CERT-00123" becomes "00123" and parses to 123. An id with no digits, or more
                // digits than a long holds, makes long.Parse throw and stops the remaining rows.
                string docId = item[0] != null ? item[0].ToString() : "";
                docId = (new Regex("[^\\d]")).Replace(docId,"");
                long docLongId = long.Parse(docId);

                // These are direct unboxing casts. Column 4 must hold an int, and column 3 must
                // hold a bool or null, or an InvalidCastException is thrown.
                int confirmStatus = (int)item[4];
                bool? isError = (bool?)item[3];
                
                // Rows with any other status are skipped, and their certificate is left untouched.
                if (confirmStatus == USMT_CONFIRM_STATUS.ERROR || confirmStatus == USMT_CONFIRM_STATUS.OK)
                {
                    // If no certificate has this id, the row is ignored and nothing is saved for
                    // it.
                    USMTReportFederalCertificateSet certificate = uow.DbSet<USMTReportFederalCertificateSet>().FirstOrDefault(x => x.Id == docLongId);
                    if (certificate != null)
                    {
                        
                        // An explicit error flag takes priority over the status code: true
                        // sets 4 and false sets 3. Only a null flag keeps the result's own status.
                        if (isError.HasValue)
                        {
                            certificate.ConfirmStatus = (isError.Value == true) ? USMT_CONFIRM_STATUS.ERROR : USMT_CONFIRM_STATUS.OK;
                        }
                        else
                        {
                            certificate.ConfirmStatus = confirmStatus;
                        }
                        
                        // These checks use the resolved status, not the raw one. A row with an
                        // error status but a false flag is therefore treated as a success.
                        if (certificate.ConfirmStatus == USMT_CONFIRM_STATUS.OK)
                        {
                            certificate.LastSuccessfulTransferDate = DateTime.Now;
                        }
                        // Each live field takes its pending value even when that value is null.
                        // Each pending field is then cleared, so the record holds no pending edit
                        // afterwards.
                        if (certificate.ConfirmStatus == USMT_CONFIRM_STATUS.OK && certificate.RecordEditType == AbstractUSMTLoader.USMTRecordEditType.Edit)
                        {
                            certificate.Surname = certificate.Surname_new;
                            certificate.Surname_new = null;
                            certificate.Firstname = certificate.Firstname_new;
                            certificate.Firstname_new = null;
                            certificate.Middlename = certificate.Middlename_new;
                            certificate.Middlename_new = null;
                            certificate.Address = certificate.Address_new;
                            certificate.Address_new = null;
                            certificate.IdentityDocumentSerie = certificate.IdentityDocumentSerie_new;
                            certificate.IdentityDocumentSerie_new = null;
                            certificate.IdentityDocumentNum = certificate.IdentityDocumentNum_new;
                            certificate.IdentityDocumentNum_new = null;
                            certificate.IdentityDocumentTypeCode = certificate.IdentityDocumentTypeCode_new;
                            certificate.IdentityDocumentTypeCode_new = null;
                            certificate.IdentityDocumentIssueDate = certificate.IdentityDocumentIssueDate_new;
                            certificate.IdentityDocumentIssueDate_new = null;
                            certificate.IdentityDocumentIssued = certificate.IdentityDocumentIssued_new;
                            certificate.IdentityDocumentIssued_new = null;
                            certificate.IsTemp = certificate.IsTemp_new;
                            certificate.IsTemp_new = null;
                            certificate.Serie = certificate.Serie_new;
                            certificate.Serie_new = null;
                            certificate.Number = certificate.Number_new;
                            certificate.Number_new = null;
                            certificate.OperationDate = certificate.OperationDate_new;
                            certificate.OperationDate_new = null;
                            certificate.EndDate = certificate.EndDate_new;
                            certificate.EndDate_new = null;
                            certificate.InspectorateName = certificate.InspectorateName_new;
                            certificate.InspectorateName_new = null;
                            
                            certificate.AI = certificate.AI_new;
                            certificate.AI_new = null;
                            certificate.AII = certificate.AII_new;
                            certificate.AII_new = null;
                            certificate.AIII = certificate.AIII_new;
                            certificate.AIII_new = null;
                            certificate.AIV = certificate.AIV_new;
                            certificate.AIV_new = null;
                            certificate.B = certificate.B_new;
                            certificate.B_new = null;
                            certificate.C = certificate.C_new;
                            certificate.C_new = null;
                            certificate.D = certificate.D_new;
                            certificate.D_new = null;
                            certificate.E = certificate.E_new;
                            certificate.E_new = null;
                            certificate.F = certificate.F_new;
                            certificate.F_new = null;
                            
                            certificate.SpecialNotes = certificate.SpecialNotes_new;
                            certificate.SpecialNotes_new = null;
                        }
                        if (certificate.ConfirmStatus == USMT_CONFIRM_STATUS.ERROR)
                        {
                            // An existing error for this record in the "Certificate" table is
                            // reused and overwritten, so repeated failures keep updating the same
                            // row.
                            USMTError error = uow.DbSet<USMTError>().FirstOrDefault(x => x.RecordId == docLongId && x.TableName == "Certificate");
                            if (error == null)
                            {
                                error = new USMTError();
                                // The new entity is added before its fields are set. The
                                // assignments below are saved with it at the next save.
                                uow.DbSet<USMTError>().Add(error);
                            }
                            error.TableName = "Certificate";
                            error.RecordId = docLongId;
                            // Null name parts concatenate as empty strings, so the separating
                            // spaces remain.
                            error.PersonName = certificate.Surname + " " + certificate.Firstname + " " + certificate.Middlename;
                            error.Data = "Удостоверение: " + certificate.Serie + " " + certificate.NumberText;
                            error.OperationType = "Выдача/замена";
                            error.OperationDate = certificate.OperationDate;
                            // All kind-2 rows are fetched again for each failing certificate and
                            // then filtered by id in memory.
                            List<object[]> errorRows = GetResults(connection, sessionId, 2);
                            string errorText = "";
                            foreach (object[] errorRow in errorRows)
                            {
                                string errorRowKey = errorRow[0] != null ? errorRow[0].ToString() : "";
                                // Keys are normalised the same way as the certificate id. A key
                                // with no digits makes long.Parse throw here as well.
                                errorRowKey = (new Regex("[^\\d]")).Replace(errorRowKey, "");
                                if (long.Parse(errorRowKey) == docLongId)
                                {
                                    // Each non-null message is appended with a trailing separator,
                                    // so messages "A" and "B" give "A; B; ". Rows with a null
                                    // message add nothing.
                                    errorText += errorRow[4] != null ? errorRow[4].ToString() + "; " : "";
                                }
                            }
                            // If no kind-2 row matches, the error text is stored as an empty
                            // string.
                            error.ErrorText = errorText;
                            error.UsmtExportDate = DateTime.Now;
                            error.Status = 3;
                            error.Inspectorate_Id = certificate.Inspectorate_Id;
                        }
                        // This save runs once for every found certificate, successful or failed,
                        // inside the loop.
                        uow.SaveChangesWithoutCheck();
                    }
                }
            }
        }
        #endregion
    }
}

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
        /// Applies one session's registry results to the certificate records. Each matched record
        /// is saved on its own, so records handled before a failure stay changed.
        /// </summary>
        private void UpdateUSMTCertificate(UnitOfWorkPlatform uow, SqlConnection connection, Guid sessionId)
        {
            foreach (object[] item in GetResults(connection, sessionId, 1))
            {

                string docId = item[0] != null ? item[0].ToString() : "";
                // Keeps only the digits, so a value like "DOC-0042" becomes 42. A null or
                // digit-free value leaves an empty string, and long.Parse then throws and stops
                // the loop.
                docId = (new Regex("[^\\d]")).Replace(docId,"");
                long docLongId = long.Parse(docId);

                int confirmStatus = (int)item[4];
                bool? isConfirmed = (bool?)item[3];
                
                // Only results with status 3 or 4 are applied. Any other status leaves the record
                // untouched.
                if (confirmStatus == 4 || confirmStatus == 3)
                {
                    USMTReportFederalCertificateSet val = uow.DbSet<USMTReportFederalCertificateSet>().FirstOrDefault(x => x.Id == docLongId);
                    if (val != null)
                    {
                        
                        // An explicit confirmation flag takes priority over the status code: true
                        // sets 4 and false sets 3. Only a null flag keeps the result's own status.
                        if (isConfirmed.HasValue)
                        {
                            val.ConfirmStatus = (isConfirmed.Value == true) ? 4 : 3;
                        }
                        else
                        {
                            val.ConfirmStatus = confirmStatus;
                        }
                        
                        // Status 3 is the confirmed outcome here. It stamps the transfer date and
                        // promotes pending edits.
                        if (val.ConfirmStatus == 3)
                        {
                            val.LastSuccessfulTransferDate = DateTime.Now;
                        }
                        // Each pending "_new" value is copied over the current one and then
                        // cleared, so a repeated result for the same record cannot apply it twice.
                        // A null pending value also overwrites the current value with null.
                        if (val.ConfirmStatus == 3 && val.RecordEditType == AbstractUSMTLoader.USMTRecordEditType.Edit)
                        {
                            val.Surname = val.Surname_new;
                            val.Surname_new = null;
                            val.Firstname = val.Firstname_new;
                            val.Firstname_new = null;
                            val.Middlename = val.Middlename_new;
                            val.Middlename_new = null;
                            val.Address = val.Address_new;
                            val.Address_new = null;
                            val.IdentityDocumentSerie = val.IdentityDocumentSerie_new;
                            val.IdentityDocumentSerie_new = null;
                            val.IdentityDocumentNum = val.IdentityDocumentNum_new;
                            val.IdentityDocumentNum_new = null;
                            val.IdentityDocumentTypeCode = val.IdentityDocumentTypeCode_new;
                            val.IdentityDocumentTypeCode_new = null;
                            val.IdentityDocumentIssueDate = val.IdentityDocumentIssueDate_new;
                            val.IdentityDocumentIssueDate_new = null;
                            val.IdentityDocumentIssued = val.IdentityDocumentIssued_new;
                            val.IdentityDocumentIssued_new = null;
                            val.IsTemp = val.IsTemp_new;
                            val.IsTemp_new = null;
                            val.Serie = val.Serie_new;
                            val.Serie_new = null;
                            val.Number = val.Number_new;
                            val.Number_new = null;
                            val.OperationDate = val.OperationDate_new;
                            val.OperationDate_new = null;
                            val.EndDate = val.EndDate_new;
                            val.EndDate_new = null;
                            val.InspectorateName = val.InspectorateName_new;
                            val.InspectorateName_new = null;
                            
                            val.AI = val.AI_new;
                            val.AI_new = null;
                            val.AII = val.AII_new;
                            val.AII_new = null;
                            val.AIII = val.AIII_new;
                            val.AIII_new = null;
                            val.AIV = val.AIV_new;
                            val.AIV_new = null;
                            val.B = val.B_new;
                            val.B_new = null;
                            val.C = val.C_new;
                            val.C_new = null;
                            val.D = val.D_new;
                            val.D_new = null;
                            val.E = val.E_new;
                            val.E_new = null;
                            val.F = val.F_new;
                            val.F_new = null;
                            
                            val.SpecialNotes = val.SpecialNotes_new;
                            val.SpecialNotes_new = null;
                        }
                        // Status 4 writes an error entry. There is at most one entry per record
                        // for the "Certificate" table, and it is reused and overwritten on each
                        // failure.
                        if (val.ConfirmStatus == 4)
                        {
                            USMTError error = uow.DbSet<USMTError>().FirstOrDefault(x => x.RecordId == docLongId && x.TableName == "Certificate");
                            if (error == null)
                            {
                                error = new USMTError();
                                uow.DbSet<USMTError>().Add(error);
                            }
                            error.TableName = "Certificate";
                            error.RecordId = docLongId;
                            error.PersonName = val.Surname + " " + val.Firstname + " " + val.Middlename;
                            error.Data = "Удостоверение: " + val.Serie + " " + val.NumberText;
                            error.OperationType = "Выдача/замена";
                            error.OperationDate = val.OperationDate;
                            // The error results are fetched again for every failed record. All
                            // error messages for this record are joined, and each one ends with ";
                            // ".
                            List<object[]> errRes = GetResults(connection, sessionId, 2);
                            string err = "";
                            foreach (object[] errItem in errRes)
                            {
                                string errorDocId = errItem[0] != null ? errItem[0].ToString() : "";
                                errorDocId = (new Regex("[^\\d]")).Replace(errorDocId, "");
                                // An error row without digits in its id throws here, as the main
                                // loop does.
                                if (long.Parse(errorDocId) == docLongId)
                                {
                                    err += errItem[4] != null ? errItem[4].ToString() + "; " : "";
                                }
                            }
                            error.ErrorText = err;
                            error.UsmtExportDate = DateTime.Now;
                            // The error status is always 3, whatever the record's status.
                            error.Status = 3;
                            error.Inspectorate_Id = val.Inspectorate_Id;
                        }
                        // The save happens inside the loop, so each record's changes and its error
                        // entry are stored before the next result is read.
                        uow.SaveChangesWithoutCheck();
                    }
                }
            }
        }
        #endregion
    }
}

/*
 * Reads the session's result rows of kind 1 through GetResults and matches each row to a
 * USMTReportFederalCarSet record by its cleaned operation number and car id. Only rows with an OK
 * or ERROR status are handled. For these rows the record's confirmation status is set, and on OK
 * the transfer date is stamped. For Edit records, pending *_new values are then moved into the
 * current columns. On ERROR, a "Car" USMTError row is created or refreshed, with message text
 * gathered from a second GetResults call of kind 2. Each matched record is saved before the next
 * row is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public abstract partial class AbstractUSMTLoader
    {
        /// <summary>
        /// Обработка записей, где выгружались данные о ТС ФР
        /// </summary>
        private void UpdateUSMTCar(UnitOfWorkPlatform uow, SqlConnection connection, Guid sessionId)
        {
            // Columns read below: index 0 is the operation number, 1 the car id (with one leading
            // character), 3 a nullable error flag and 4 the integer status.
            List<Object[]> resultsCar = GetResults(connection, sessionId, 1);

            foreach (Object[] data in resultsCar)
            {
                string operNum = data[0] != null ? data[0].ToString() : "";
                // Every non-digit character is removed before parsing, e.g. "D-00123" becomes
                // "00123" and parses as 123, so the value must hold at least one digit for
                // long.Parse to succeed.
                operNum = new Regex("[^\\d]").Replace(operNum, "");
                long numDoc = long.Parse(operNum);
                // Unboxing with (int) requires the boxed value to be exactly an int; a null flag
                // in column 3 simply yields a null bool? below.
                int operStatus = (int)data[4];
                bool? createError = (bool?)data[3];

                // The first character is dropped before the non-digits are stripped, e.g.
                // "T000457" gives 457, while "1234" gives 234 because its leading digit is
                // discarded too.
                string carIdAsString = (data[1] != null ? data[1].ToString().Substring(1) : "");
                carIdAsString = new Regex("[^\\d]").Replace(carIdAsString, "");
                long carId = long.Parse(carIdAsString);

                // Rows with any other status are skipped entirely, and nothing is saved for them.
                if (operStatus == USMT_CONFIRM_STATUS.OK || operStatus == USMT_CONFIRM_STATUS.ERROR)
                {
                    // A record matches only when both the document id and the car id agree; with
                    // no match the row is ignored.
                    USMTReportFederalCarSet carSet = uow.DbSet<USMTReportFederalCarSet>().FirstOrDefault(x => x.Id == numDoc && x.Car_Id == carId);

                    if (carSet != null)
                    {
                      // When the flag is present it overrides the row status: true records ERROR
                      // and false records OK, so a row with status OK and flag true is stored as
                      // ERROR.
                      if (createError.HasValue)
                        {
                          carSet.ConfirmStatus = createError.Value ? USMT_CONFIRM_STATUS.ERROR : USMT_CONFIRM_STATUS.OK;
                        }
                        else
                        {
                            carSet.ConfirmStatus = operStatus;
                        }
                        // Checked against the status just stored, so an OK row turned into ERROR
                        // by the flag gets no transfer date; DateTime.Now is local time.
                        if (carSet.ConfirmStatus == USMT_CONFIRM_STATUS.OK)
                            carSet.LastSuccessfulTransferDate = DateTime.Now;
                        if(carSet.ConfirmStatus == USMT_CONFIRM_STATUS.OK) {
                            // Only Edit records promote their pending values; records of any other
                            // edit type keep their *_new fields as they are after an OK
                            // confirmation.
                            switch(carSet.RecordEditType){
                                case AbstractUSMTLoader.USMTRecordEditType.Edit:
                                    // The three registration plate parts are replaced only when a
                                    // pending value exists, so an empty pending plate keeps the
                                    // current one.
                                    if (!string.IsNullOrEmpty(carSet.GrzNumber_new))
                                    {
                                        carSet.GrzNumber = carSet.GrzNumber_new;
                                        carSet.GrzNumber_new = null;
                                    }

                                    if (!string.IsNullOrEmpty(carSet.GrzSerie_new))
                                    {
                                        carSet.GrzSerie = carSet.GrzSerie_new;
                                        carSet.GrzSerie_new = null;
                                    }

                                    if (carSet.GrzRegion_new.HasValue)
                                    {
                                        carSet.GrzRegion = carSet.GrzRegion_new;
                                        carSet.GrzRegion_new = null;
                                    }

                                    // From here on each pending value is copied without a check,
                                    // so a null *_new value clears the current field; each pending
                                    // field is nulled afterwards, so a later OK has nothing left
                                    // to promote.
                                    carSet.TranzitCode = carSet.TranzitCode_new;
                                    carSet.TranzitCode_new = null;

                                    carSet.TranzitNumber = carSet.TranzitNumber_new;
                                    carSet.TranzitNumber_new = null;

                                    carSet.TranzitSerie = carSet.TranzitSerie_new;
                                    carSet.TranzitSerie_new = null;

                                    carSet.VIN = carSet.VIN_new;
                                    carSet.VIN_new = null;

                                    carSet.Color = carSet.Color_new;
                                    carSet.Color_new = null;

                                    carSet.CurrentPsmSerie = carSet.CurrentPsmSerie_new;
                                    carSet.CurrentPsmSerie_new = null;

                                    carSet.CurrentPsmNumber = carSet.CurrentPsmNumber_new;
                                    carSet.CurrentPsmNumber_new = null;

                                    carSet.CurrentPsmIssued = carSet.CurrentPsmIssued_new;
                                    carSet.CurrentPsmIssued_new = null;

                                    carSet.CurrentPsmIssueDate = carSet.CurrentPsmIssueDate_new;
                                    carSet.CurrentPsmIssueDate_new = null;

                                    carSet.SvrNumber = carSet.SvrNumber_new;
                                    carSet.SvrNumber_new = null;

                                    carSet.SvrSerie = carSet.SvrSerie_new;
                                    carSet.SvrSerie_new = null;

                                    carSet.Inspectorate = carSet.Inspectorate_new;
                                    carSet.Inspectorate_new = null;

                                    carSet.SvrIssueDate = carSet.SvrIssueDate_new;
                                    carSet.SvrIssueDate_new = null;

                                    carSet.IdentityDocumentTypeCode = carSet.IdentityDocumentTypeCode_new;
                                    carSet.IdentityDocumentTypeCode_new = null;

                                    carSet.IdentityDocumentSerie = carSet.IdentityDocumentSerie_new;
                                    carSet.IdentityDocumentSerie_new = null;

                                    carSet.IdentityDocumentNum = carSet.IdentityDocumentNum_new;
                                    carSet.IdentityDocumentNum_new = null;

                                    carSet.IdentityDocumentIssueDate = carSet.IdentityDocumentIssueDate_new;
                                    carSet.IdentityDocumentIssueDate_new = null;

                                    carSet.IdentityDocumentIssued = carSet.IdentityDocumentIssued_new;
                                    carSet.IdentityDocumentIssued_new = null;

                                    carSet.Address = carSet.Address_new;
                                    carSet.Address_new = null;

                                    carSet.LeasingCompanyAddress = carSet.LeasingCompanyAddress_new;
                                    carSet.LeasingCompanyAddress_new = null;

                                    carSet.IsInLeasing = carSet.IsInLeasing_new;
                                    carSet.IsInLeasing_new = null;

                                    carSet.Region = carSet.Region_new;
                                    carSet.Region_new = null;

                                    carSet.RegionDistrict = carSet.RegionDistrict_new;
                                    carSet.RegionDistrict_new = null;

                                    carSet.Village = carSet.Village_new;
                                    carSet.Village_new = null;

                                    carSet.Street = carSet.Street_new;
                                    carSet.Street_new = null;

                                    carSet.ZipCode = carSet.ZipCode_new;
                                    carSet.ZipCode_new = null;

                                    carSet.RegionCode = carSet.RegionCode_new;
                                    carSet.RegionCode_new = null;

                                    carSet.City = carSet.City_new;
                                    carSet.City_new = null;

                                    carSet.CityDistrict = carSet.CityDistrict_new;
                                    carSet.CityDistrict_new = null;

                                    carSet.HouseNumber = carSet.HouseNumber_new;
                                    carSet.HouseNumber_new = null;

                                    carSet.ApartmentNumber = carSet.ApartmentNumber_new;
                                    carSet.ApartmentNumber_new = null;

                                    carSet.Building = carSet.Building_new;
                                    carSet.Building_new = null;

                                    carSet.CheckupSerie = carSet.CheckupSerie_new;
                                    carSet.CheckupSerie_new = null;

                                    carSet.CheckupNumber = carSet.CheckupNumber_new;
                                    carSet.CheckupNumber_new = null;
                                    
                                    carSet.OsagoSerie = carSet.OsagoSerie_new;
                                    carSet.OsagoSerie_new = null;

                                    carSet.OsagoNumber = carSet.OsagoNumber_new;
                                    carSet.OsagoNumber_new = null;

                                    carSet.OsagoStartDate = carSet.OsagoStartDate_new;
                                    carSet.OsagoStartDate_new = null;

                                    carSet.OsagoEndDate = carSet.OsagoEndDate_new;
                                    carSet.OsagoEndDate_new = null;

                                    carSet.InsuranceCompanyName = carSet.InsuranceCompanyName_new;
                                    carSet.InsuranceCompanyName_new = null;

                                    carSet.InsuranceCompanyAddress = carSet.InsuranceCompanyAddress_new;
                                    carSet.InsuranceCompanyAddress_new = null;

                                    carSet.OsagoNote = carSet.OsagoNote_new;
                                    carSet.OsagoNote_new = null;

                                    break;

                            }

                         

                        }
                        // The ERROR branch runs both for an ERROR row status and for an OK row
                        // that the flag turned into ERROR.
                        if (carSet.ConfirmStatus == USMT_CONFIRM_STATUS.ERROR)
                        {
                            // The lookup uses the operation number and table name but not the car
                            // id, so all cars under one operation number share a single "Car"
                            // error row, and repeated errors update it instead of adding rows.
                            USMTError usmtError = uow.DbSet<USMTError>().FirstOrDefault(x => x.RecordId == numDoc && x.TableName == "Car");
                            if (usmtError == null)
                            {
                                usmtError = new USMTError();
                                // The new entity is added to the set first and filled in
                                // afterwards; its values are written when the unit of work is
                                // saved below.
                                uow.DbSet<USMTError>().Add(usmtError);
                            }

                            usmtError.TableName = "Car";
                            usmtError.RecordId = numDoc;
                            usmtError.PersonName = carSet.PersonName;
                            usmtError.Data = "Гос.рег.знак: " + carSet.IssuedGrz;
                            usmtError.OperationDate = carSet.OperationDate;
                            // IsArchive is compared with true, so null and false both take the
                            // second label.
                            usmtError.OperationType = carSet.IsArchive == true ? "Снята с учета" : "Постановка/Изменение";

                            // This query runs again for every record that ends in ERROR, and its
                            // rows use column 0 for the operation number and column 4 for the
                            // message.
                            List<Object[]> resultsCarErr = GetResults(connection, sessionId, 2);


                            string errText = "";
                            foreach (Object[] dataErr in resultsCarErr)
                            {
                                string operNumError = dataErr[0] != null ? dataErr[0].ToString() : "";
                                operNumError = new Regex("[^\\d]").Replace(operNumError, "");
                                // Messages are matched on the cleaned operation number only, in
                                // the same way as the outer loop, so each error row needs a digit
                                // in column 0.
                                if (long.Parse(operNumError) == numDoc)
                                {
                                    // Matching messages are joined with a trailing "; " each and
                                    // null messages are skipped, e.g. messages "A" and "B" give
                                    // "A; B; ".
                                    errText += dataErr[4] != null ? dataErr[4].ToString() + "; " : "";
                                }
                            }

                            // The text is overwritten rather than appended, so a reused error row
                            // shows only the messages from this session.
                            usmtError.ErrorText = errText;
                            usmtError.UsmtExportDate = DateTime.Now;
                            usmtError.Status = 3;
                            usmtError.Inspectorate_Id = carSet.Inspectorate_Id;
                        }

                        // The save happens once per matched record inside the loop, so every
                        // matched record is persisted before the next result row is processed.
                        uow.SaveChangesWithoutCheck();
                    }
                
                }
            }

        }
    }
}

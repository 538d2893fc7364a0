/*
 * Turns a temporary-registration view row into a USMTReportFederalTempRegSet entity staged on a
 * unit of work, and copies certificate data between permanent and temporary certificate entities.
 * SaveTempReg picks one of two paths per record. It either fills the plain columns of a fresh or
 * reused entity, or it writes the incoming values into the _new columns of an existing one. Both
 * paths then overwrite a shared block of columns, and the method can also upsert a USMTError row.
 * CreateTempRegFromView builds the same plain-column shape as a detached object. The two
 * certificate methods copy one field list in opposite directions, and none of these methods saves
 * anything itself.
 */
using System;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public abstract partial class AbstractUSMTLoader
    {
        /// <summary>
        /// Stages one temp-registration record on uow and returns nothing. All its effects are
        /// changes to uow's sets and to the entities passed in. oldUsmtItem chooses the mode: null
        /// means fill the plain columns, and non-null means keep its plain columns and put the view
        /// values into the _new columns. oldItemReal, when given, is reused in the null case
        /// instead of constructing a new entity. serie and number go to IdentityDocumentSerie and
        /// IdentityDocumentNum in place of anything in data.
        /// </summary>
        private void SaveTempReg(UnitOfWorkPlatform uow, USMTReportFederalTempRegSet oldUsmtItem, UsmtFederalTempRegView data, long num_Doc, string serie, string number, int i, bool hasError, Guid numSession, USMTReportFederalTempRegSet oldItemReal, string errorText = null)
        {
            // если запись не загрузилась - заносим в ошибки
            try
            {
                // Error bookkeeping runs before the entity is touched and does not depend on it.
                // It upserts one USMTError per (num_Doc, "TempReg") pair, so a record that fails
                // again on a later run refreshes the same error row instead of adding another.
                if (hasError)
                {
                    // FirstOrDefault takes only the first match. If several rows already share
                    // this RecordId and table name, only that one is refreshed.
                    var usmtError = uow.DbSet<USMTError>().FirstOrDefault(x => x.RecordId == num_Doc && x.TableName == "TempReg");
                    if (usmtError == null)
                    {
                        // The new error row is added to the set before its fields are filled.
                        // Nothing later in this method removes it, so it stays staged on uow even
                        // when the catch below is reached.
                        usmtError = new USMTError();
                        uow.DbSet<USMTError>().Add(usmtError);
                    }

                    // On an existing row these two keys already equal the query values. On a new
                    // row they are what lets the next lookup with the same num_Doc find it.
                    usmtError.TableName = "TempReg";
                    usmtError.RecordId = num_Doc;

                    if (data != null)
                    {
                        usmtError.PersonName = data.PersonName;
                        // Data gets a fixed label followed by data.IssuedGrz, and OperationType
                        // gets a fixed label for this table. These text values are built only
                        // here; the entity itself stores IssuedGrz raw.
                        usmtError.Data = "Гос.рег.знак: " + data.IssuedGrz;
                        usmtError.OperationType = "Врем. рег.";
                        usmtError.OperationDate = data.OperationDate;
                    }

                    // Each failure stamps the current local time and resets Status to 0 and
                    // ErrorText to errorText. A retried record's error row therefore shows only
                    // the latest failure, and a null errorText clears the earlier text.
                    usmtError.UsmtExportDate = DateTime.Now;
                    usmtError.Status = 0;
                    usmtError.ErrorText = errorText;
                    usmtError.Inspectorate_Id = data.Inspectorate_Id;
                }

                // Every statement from here on reads data without a null check, so data must be
                // non-null whatever hasError is. newItem is computed before oldUsmtItem is
                // reassigned and depends only on whether oldItemReal was supplied.
                var newItem = oldItemReal == null;
                // Example: oldUsmtItem null and oldItemReal null gives a new entity, plain columns
                // from data, RecordEditType New, and Add is called. oldUsmtItem null with
                // oldItemReal set fills the same columns on oldItemReal and skips Add. A non-null
                // oldUsmtItem takes the else branch.
                if (oldUsmtItem == null)
                {
                    oldUsmtItem = oldItemReal ?? new USMTReportFederalTempRegSet();

                    // fromExpert is a class field not set in this method. When it is true a fresh
                    // record starts Confirmed, otherwise New. Either value is replaced by Error at
                    // the end when hasError is true.
                    if (this.fromExpert)
                        oldUsmtItem.ConfirmStatus = (int) USMTConfirmStatus.Confirmed;
                    else
                        oldUsmtItem.ConfirmStatus = (int)USMTConfirmStatus.New;

                    // если запись новая, то просто перезаписываем значения
                    oldUsmtItem.WorkNumber = data.WorkNumber;
                    oldUsmtItem.Color = data.Color;
                    oldUsmtItem.DiscardSvrSerie = data.DiscardSvrSerie;
                    oldUsmtItem.DiscardSvrNumber = data.DiscardSvrNumber;
                    oldUsmtItem.DiscardSvrIssued = data.DiscardSvrIssued;
                    oldUsmtItem.DiscardSvrIssueDate = data.DiscardSvrIssueDate;
                    oldUsmtItem.GrzSerie = data.GrzSerie;
                    oldUsmtItem.GrzRegion = data.GrzRegion;
                    oldUsmtItem.GrzNumber = data.GrzNumber;
                    oldUsmtItem.RegistrationDate = data.RegistrationDate;
                    oldUsmtItem.Inspectorate = data.Inspectorate;
                    oldUsmtItem.IdentityDocumentTypeCode = data.IdentityDocumentTypeCode;
                    // serie and number come from the parameters, not from data.
                    // data.IdentityDocumentNumber is copied separately to IdentityDocumentNumber
                    // in the shared block below, so the two number columns can differ.
                    oldUsmtItem.IdentityDocumentSerie = serie;
                    oldUsmtItem.IdentityDocumentNum = number;
                    oldUsmtItem.IdentityDocumentIssueDate = data.IdentityDocumentIssueDate;
                    oldUsmtItem.IdentityDocumentIssued = data.IdentityDocumentIssued;
                    oldUsmtItem.Address = data.Address;
                    oldUsmtItem.Region = data.Region;
                    oldUsmtItem.RegionDistrict = data.RegionDistrict;
                    oldUsmtItem.Village = data.Village;
                    oldUsmtItem.City = data.City;
                    oldUsmtItem.CityDistrict = data.CityDistrict;
                    oldUsmtItem.Street = data.Street;
                    oldUsmtItem.HouseNumber = data.HouseNumber;
                    oldUsmtItem.ApartmentNumber = data.ApartmentNumber;
                    oldUsmtItem.Building = data.Building;
                    oldUsmtItem.ZipCode = data.ZipCode;
                    oldUsmtItem.RegionCode = data.RegionCode;
                    oldUsmtItem.CheckupSerie = data.CheckupSerie;
                    oldUsmtItem.CheckupNumber = data.CheckupNumber;
                    oldUsmtItem.OsagoSerie = data.OsagoSerie;
                    oldUsmtItem.OsagoNumber = data.OsagoNumber;
                    oldUsmtItem.OsagoStartDate = data.OsagoStartDate;
                    oldUsmtItem.OsagoEndDate = data.OsagoEndDate;
                    oldUsmtItem.InsuranceCompanyName = data.InsuranceCompanyName;
                    oldUsmtItem.InsuranceCompanyAddress = data.InsuranceCompanyAddress;
                    // RecordEditType New marks a record whose values all sit in the plain columns
                    // with no _new counterpart filled.
                    oldUsmtItem.RecordEditType = (int) USMTRecordEditType.New;

                    // Only a freshly constructed entity is passed to Add. A supplied oldItemReal
                    // is updated in place without Add.
                    if (newItem)
                        uow.DbSet<USMTReportFederalTempRegSet>().Add(oldUsmtItem);
                }
                else
                {
                    // если запись существует, то записываем новыми значениями
                    oldUsmtItem.WorkNumber_new = data.WorkNumber;
                    // These are the only columns with _new twins, and the list matches the
                    // plain-column list of the branch above. The existing plain values are left
                    // untouched, so the entity carries the stored value and the incoming one side
                    // by side. Keep both lists in step when adding a field.
                    oldUsmtItem.Color_new = data.Color;
                    oldUsmtItem.DiscardSvrSerie_new = data.DiscardSvrSerie;
                    oldUsmtItem.DiscardSvrNumber_new = data.DiscardSvrNumber;
                    oldUsmtItem.DiscardSvrIssued_new = data.DiscardSvrIssued;
                    oldUsmtItem.DiscardSvrIssueDate_new = data.DiscardSvrIssueDate;
                    oldUsmtItem.GrzSerie_new = data.GrzSerie;
                    oldUsmtItem.GrzRegion_new = data.GrzRegion;
                    oldUsmtItem.GrzNumber_new = data.GrzNumber;
                    oldUsmtItem.RegistrationDate_new = data.RegistrationDate;
                    oldUsmtItem.Inspectorate_new = data.Inspectorate;
                    oldUsmtItem.IdentityDocumentTypeCode_new = data.IdentityDocumentTypeCode;
                    oldUsmtItem.IdentityDocumentSerie_new = serie;
                    oldUsmtItem.IdentityDocumentNum_new = number;
                    oldUsmtItem.IdentityDocumentIssueDate_new = data.IdentityDocumentIssueDate;
                    oldUsmtItem.IdentityDocumentIssued_new = data.IdentityDocumentIssued;
                    oldUsmtItem.Address_new = data.Address;
                    oldUsmtItem.Region_new = data.Region;
                    oldUsmtItem.RegionDistrict_new = data.RegionDistrict;
                    oldUsmtItem.Village_new = data.Village;
                    oldUsmtItem.City_new = data.City;
                    oldUsmtItem.CityDistrict_new = data.CityDistrict;
                    oldUsmtItem.Street_new = data.Street;
                    oldUsmtItem.HouseNumber_new = data.HouseNumber;
                    oldUsmtItem.ApartmentNumber_new = data.ApartmentNumber;
                    oldUsmtItem.Building_new = data.Building;
                    oldUsmtItem.ZipCode_new = data.ZipCode;
                    oldUsmtItem.RegionCode_new = data.RegionCode;
                    oldUsmtItem.CheckupSerie_new = data.CheckupSerie;
                    oldUsmtItem.CheckupNumber_new = data.CheckupNumber;
                    oldUsmtItem.OsagoSerie_new = data.OsagoSerie;
                    oldUsmtItem.OsagoNumber_new = data.OsagoNumber;
                    oldUsmtItem.OsagoStartDate_new = data.OsagoStartDate;
                    oldUsmtItem.OsagoEndDate_new = data.OsagoEndDate;
                    oldUsmtItem.InsuranceCompanyName_new = data.InsuranceCompanyName;
                    oldUsmtItem.InsuranceCompanyAddress_new = data.InsuranceCompanyAddress;
                    // An updated record is reset to ConfirmStatus New even if it was Confirmed
                    // before, and even when fromExpert is true. RecordEditType Edit marks that the
                    // _new columns hold the incoming values.
                    oldUsmtItem.ConfirmStatus = (int) USMTConfirmStatus.New;
                    oldUsmtItem.RecordEditType = (int) USMTRecordEditType.Edit;
                }

                // The shared block runs on both paths and writes plain columns directly, so an
                // existing record keeps no old value for these fields. Id gets num_Doc, the same
                // value used as RecordId on the error row above.
                oldUsmtItem.Id = num_Doc;
                oldUsmtItem.PersonNumber = data.PersonNumber;
                oldUsmtItem.PersonVersion = data.PersonVersion;
                oldUsmtItem.Person_Id = data.Person_Id;
                oldUsmtItem.Mark = data.Mark;
                oldUsmtItem.MarkGroup_Id = data.MarkGroup_Id;
                oldUsmtItem.MarkGroupName = data.MarkGroupName;
                oldUsmtItem.CarName = data.CarName;
                oldUsmtItem.IssueYear = data.IssueYear;
                oldUsmtItem.EngineNumber = data.EngineNumber;
                oldUsmtItem.TransmissionNumber = data.TransmissionNumber;
                oldUsmtItem.MainAxleNumber = data.MainAxleNumber;
                oldUsmtItem.OtherAxleNumbers = data.OtherAxleNumbers;
                oldUsmtItem.IssuedGrz = data.IssuedGrz;
                oldUsmtItem.DeregistrationDate = data.DeregistrationDate;
                oldUsmtItem.Note = data.Note;
                oldUsmtItem.Inspectorate_Id = data.Inspectorate_Id;
                oldUsmtItem.InspectorateCode = data.InspectorateCode;
                oldUsmtItem.CheckupDate = data.CheckupDate;
                oldUsmtItem.CheckupSpecialMarks = data.CheckupSpecialMarks;
                oldUsmtItem.NextCheckupDate = data.NextCheckupDate;
                oldUsmtItem.CheckupResult = data.CheckupResult;
                oldUsmtItem.CheckupResultId = data.CheckupResultId;
                oldUsmtItem.CheckupInspectorName = data.CheckupInspectorName;
                oldUsmtItem.CheckupInspectorPost = data.CheckupInspectorPost;
                oldUsmtItem.CheckupInspectorateName = data.CheckupInspectorateName;
                oldUsmtItem.CheckupNumberOfAct = data.CheckupNumberOfAct;
                oldUsmtItem.CheckupOperationType_Id = data.CheckupOperationType_Id;
                oldUsmtItem.LeasingStartDate = data.LeasingStartDate;
                oldUsmtItem.LeasingEndDate = data.LeasingEndDate;
                oldUsmtItem.LeasingContractNumber = data.LeasingContractNumber;
                oldUsmtItem.OperationType_Id = data.OperationType_Id;
                oldUsmtItem.OperationDate = data.OperationDate;
                oldUsmtItem.Surname = data.Surname;
                oldUsmtItem.Firstname = data.Firstname;
                oldUsmtItem.Middlename = data.Middlename;
                oldUsmtItem.Sex = data.Sex;
                oldUsmtItem.BirthDate = data.BirthDate;
                oldUsmtItem.BirthPlace = data.BirthPlace;
                oldUsmtItem.Citizenship = data.Citizenship;
                oldUsmtItem.CitizenshipCode = data.CitizenshipCode;
                oldUsmtItem.IdentityDocumentTypeName = data.IdentityDocumentTypeName;
                oldUsmtItem.IdentityDocumentNumber = data.IdentityDocumentNumber;
                oldUsmtItem.PhysicalPersonGroup = data.PhysicalPersonGroup;
                oldUsmtItem.PhoneNumber = data.PhoneNumber;
                oldUsmtItem.IsApk = data.IsApk;
                oldUsmtItem.Kpp = data.Kpp;
                oldUsmtItem.PersonGroup_Id = data.PersonGroup_Id;
                oldUsmtItem.PersonName = data.PersonName;
                oldUsmtItem.Inn = data.Inn;
                oldUsmtItem.Ogrn = data.Ogrn;
                oldUsmtItem.PersonGroupName = data.PersonGroupName;
                oldUsmtItem.ActivityTypeName = data.ActivityTypeName;
                oldUsmtItem.Email = data.Email;
                oldUsmtItem.Snils = data.Snils;
                oldUsmtItem.PhysicalPersonTypeName = data.PhysicalPersonTypeName;
                oldUsmtItem.MarkGroup1 = data.MarkGroup1;
                oldUsmtItem.MarkGroup2 = data.MarkGroup2;
                oldUsmtItem.MarkGroup3 = data.MarkGroup3;
                oldUsmtItem.InspectorName = data.InspectorName;
                oldUsmtItem.OperationType = data.OperationType;
                oldUsmtItem.HasOsago = data.HasOsago;
                oldUsmtItem.IsArchive = data.IsArchive;
                // UpdateTimestamp is carried over from the view, whereas UsmtExportDate two lines
                // below is the time of this call.
                oldUsmtItem.UpdateTimestamp = data.UpdateTimestamp;
                oldUsmtItem.NotPresented = data.NotPresented;
                oldUsmtItem.NotPresentedPreparation = data.NotPresentedPreparation;
                oldUsmtItem.NotPresentedDismantling = data.NotPresentedDismantling;
                oldUsmtItem.UsmtExportDate = DateTime.Now;
                // Session_Id records numSession for this run. CreateTempRegFromView leaves it null
                // instead.
                oldUsmtItem.Session_Id = numSession;

                // This must stay after both branches. Each branch assigns ConfirmStatus, and only
                // this later assignment lets Error win. Example: hasError true with an existing
                // record means the else branch sets New, then this sets Error.
                if (hasError)
                {
                    oldUsmtItem.ConfirmStatus = (int) USMTConfirmStatus.Error;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one in the error bookkeeping, is rethrown as
                // ApplicationException with a fixed message and the original as InnerException.
                // Entities already changed or added on uow stay as they are.
                throw new ApplicationException("Ошибка при сохранении записи УСМТ.", ex);
            }
        }

        /// <summary>
        /// Builds a detached temp-registration entity from data without touching any unit of work
        /// or set, and leaves storing it to the caller. It fills the same plain columns and shared
        /// block as SaveTempReg's new-record path, with four differences. ConfirmStatus is New
        /// regardless of fromExpert, Id is 0, Session_Id is null, and no error row or Error status
        /// is produced. No _new column is set.
        /// </summary>
        private USMTReportFederalTempRegSet CreateTempRegFromView(UsmtFederalTempRegView data, string serie, string number)
        {
            var oldUsmtItem = new USMTReportFederalTempRegSet()
            {
                ConfirmStatus = (int) USMTConfirmStatus.New,
                WorkNumber = data.WorkNumber,
                Color = data.Color,
                DiscardSvrSerie = data.DiscardSvrSerie,
                DiscardSvrNumber = data.DiscardSvrNumber,
                DiscardSvrIssued = data.DiscardSvrIssued,
                DiscardSvrIssueDate = data.DiscardSvrIssueDate,
                GrzSerie = data.GrzSerie,
                GrzRegion = data.GrzRegion,
                GrzNumber = data.GrzNumber,
                RegistrationDate = data.RegistrationDate,
                Inspectorate = data.Inspectorate,
                IdentityDocumentTypeCode = data.IdentityDocumentTypeCode,
                IdentityDocumentSerie = serie,
                IdentityDocumentNum = number,
                IdentityDocumentIssueDate = data.IdentityDocumentIssueDate,
                IdentityDocumentIssued = data.IdentityDocumentIssued,
                Address = data.Address,
                Region = data.Region,
                RegionDistrict = data.RegionDistrict,
                Village = data.Village,
                City = data.City,
                CityDistrict = data.CityDistrict,
                Street = data.Street,
                HouseNumber = data.HouseNumber,
                ApartmentNumber = data.ApartmentNumber,
                Building = data.Building,
                ZipCode = data.ZipCode,
                RegionCode = data.RegionCode,
                CheckupSerie = data.CheckupSerie,
                CheckupNumber = data.CheckupNumber,
                OsagoSerie = data.OsagoSerie,
                OsagoNumber = data.OsagoNumber,
                OsagoStartDate = data.OsagoStartDate,
                OsagoEndDate = data.OsagoEndDate,
                InsuranceCompanyName = data.InsuranceCompanyName,
                InsuranceCompanyAddress = data.InsuranceCompanyAddress,
                RecordEditType = (int) USMTRecordEditType.New
            };

            // Id is 0 rather than a document number, so this entity carries no key taken from the
            // source. From here the assignments follow SaveTempReg's shared block one for one.
            oldUsmtItem.Id = 0;
            oldUsmtItem.PersonNumber = data.PersonNumber;
            oldUsmtItem.PersonVersion = data.PersonVersion;
            oldUsmtItem.Person_Id = data.Person_Id;
            oldUsmtItem.Mark = data.Mark;
            oldUsmtItem.MarkGroup_Id = data.MarkGroup_Id;
            oldUsmtItem.MarkGroupName = data.MarkGroupName;
            oldUsmtItem.CarName = data.CarName;
            oldUsmtItem.IssueYear = data.IssueYear;
            oldUsmtItem.EngineNumber = data.EngineNumber;
            oldUsmtItem.TransmissionNumber = data.TransmissionNumber;
            oldUsmtItem.MainAxleNumber = data.MainAxleNumber;
            oldUsmtItem.OtherAxleNumbers = data.OtherAxleNumbers;
            oldUsmtItem.IssuedGrz = data.IssuedGrz;
            oldUsmtItem.DeregistrationDate = data.DeregistrationDate;
            oldUsmtItem.Note = data.Note;
            oldUsmtItem.Inspectorate_Id = data.Inspectorate_Id;
            oldUsmtItem.InspectorateCode = data.InspectorateCode;
            oldUsmtItem.CheckupDate = data.CheckupDate;
            oldUsmtItem.CheckupSpecialMarks = data.CheckupSpecialMarks;
            oldUsmtItem.NextCheckupDate = data.NextCheckupDate;
            oldUsmtItem.CheckupResult = data.CheckupResult;
            oldUsmtItem.CheckupResultId = data.CheckupResultId;
            oldUsmtItem.CheckupInspectorName = data.CheckupInspectorName;
            oldUsmtItem.CheckupInspectorPost = data.CheckupInspectorPost;
            oldUsmtItem.CheckupInspectorateName = data.CheckupInspectorateName;
            oldUsmtItem.CheckupNumberOfAct = data.CheckupNumberOfAct;
            oldUsmtItem.CheckupOperationType_Id = data.CheckupOperationType_Id;
            oldUsmtItem.LeasingStartDate = data.LeasingStartDate;
            oldUsmtItem.LeasingEndDate = data.LeasingEndDate;
            oldUsmtItem.LeasingContractNumber = data.LeasingContractNumber;
            oldUsmtItem.OperationType_Id = data.OperationType_Id;
            oldUsmtItem.OperationDate = data.OperationDate;
            oldUsmtItem.Surname = data.Surname;
            oldUsmtItem.Firstname = data.Firstname;
            oldUsmtItem.Middlename = data.Middlename;
            oldUsmtItem.Sex = data.Sex;
            oldUsmtItem.BirthDate = data.BirthDate;
            oldUsmtItem.BirthPlace = data.BirthPlace;
            oldUsmtItem.Citizenship = data.Citizenship;
            oldUsmtItem.CitizenshipCode = data.CitizenshipCode;
            oldUsmtItem.IdentityDocumentTypeName = data.IdentityDocumentTypeName;
            oldUsmtItem.IdentityDocumentNumber = data.IdentityDocumentNumber;
            oldUsmtItem.PhysicalPersonGroup = data.PhysicalPersonGroup;
            oldUsmtItem.PhoneNumber = data.PhoneNumber;
            oldUsmtItem.IsApk = data.IsApk;
            oldUsmtItem.Kpp = data.Kpp;
            oldUsmtItem.PersonGroup_Id = data.PersonGroup_Id;
            oldUsmtItem.PersonName = data.PersonName;
            oldUsmtItem.Inn = data.Inn;
            oldUsmtItem.Ogrn = data.Ogrn;
            oldUsmtItem.PersonGroupName = data.PersonGroupName;
            oldUsmtItem.ActivityTypeName = data.ActivityTypeName;
            oldUsmtItem.Email = data.Email;
            oldUsmtItem.Snils = data.Snils;
            oldUsmtItem.PhysicalPersonTypeName = data.PhysicalPersonTypeName;
            oldUsmtItem.MarkGroup1 = data.MarkGroup1;
            oldUsmtItem.MarkGroup2 = data.MarkGroup2;
            oldUsmtItem.MarkGroup3 = data.MarkGroup3;
            oldUsmtItem.InspectorName = data.InspectorName;
            oldUsmtItem.OperationType = data.OperationType;
            oldUsmtItem.HasOsago = data.HasOsago;
            oldUsmtItem.IsArchive = data.IsArchive;
            oldUsmtItem.UpdateTimestamp = data.UpdateTimestamp;
            oldUsmtItem.NotPresented = data.NotPresented;
            oldUsmtItem.NotPresentedPreparation = data.NotPresentedPreparation;
            oldUsmtItem.NotPresentedDismantling = data.NotPresentedDismantling;
            // The timestamp is the moment this object is built, not the moment of any later save.
            oldUsmtItem.UsmtExportDate = DateTime.Now;
            // No session is recorded, unlike SaveTempReg, which stores numSession here.
            oldUsmtItem.Session_Id = null;

            return oldUsmtItem;
        }

        /// <summary>
        /// Copies the listed fields of a temporary certificate onto a permanent one, overwriting
        /// both plain and _new columns. ConfirmStatus, RecordEditType and UsmtExportDate are copied
        /// too, so cert ends with tempCert's status and edit type. No key is assigned, so cert
        /// keeps its identity, and fields not listed keep their previous values.
        /// UpdateTempCertificateFromCertificate copies the same fields the other way, so a field
        /// added to one list belongs in the other.
        /// </summary>
        private void UpdateCertificateFromTempCertificate(USMTReportFederalTempCertificateSet tempCert, USMTReportFederalCertificateSet cert)
        {
            // This is the only field set to a constant. It records on cert that its values came
            // from a temporary certificate, and this method never sets it back to false.
            cert.CreatedFromTempCertificate = true;

            // Plain and _new columns are copied in pairs where a _new twin exists. Incoming values
            // of an edited record therefore move across together with the stored ones.
            cert.Address = tempCert.Address;
            cert.Address_new = tempCert.Address_new;
            cert.AI = tempCert.AI;
            cert.AI_new = tempCert.AI_new;
            cert.AII = tempCert.AII;
            cert.AII_new = tempCert.AII_new;
            cert.AIII = tempCert.AIII;
            cert.AIII_new = tempCert.AIII_new;
            cert.AIV = tempCert.AIV;
            cert.AIV_new = tempCert.AIV_new;
            cert.ApartmentNumber = tempCert.ApartmentNumber;
            cert.B = tempCert.B;
            cert.B_new = tempCert.B_new;
            cert.BaseDocuments = tempCert.BaseDocuments;
            cert.BirthDate = tempCert.BirthDate;
            cert.BirthPlace = tempCert.BirthPlace;
            cert.Building = tempCert.Building;
            cert.C = tempCert.C;
            cert.C_new = tempCert.C_new;
            cert.CitizenshipCode = tempCert.CitizenshipCode;
            cert.City = tempCert.City;
            cert.CityDistrict = tempCert.CityDistrict;
            // ConfirmStatus is copied, not reset, so a Confirmed temporary certificate yields a
            // Confirmed certificate. SaveTempReg, by contrast, resets an edited record to New.
            cert.ConfirmStatus = tempCert.ConfirmStatus;
            cert.D = tempCert.D;
            cert.D_new = tempCert.D_new;
            cert.E = tempCert.E;
            cert.E_new = tempCert.E_new;
            cert.EndDate = tempCert.EndDate;
            cert.EndDate_new = tempCert.EndDate_new;
            cert.F = tempCert.F;
            cert.F_new = tempCert.F_new;
            cert.Firstname = tempCert.Firstname;
            cert.Firstname_new = tempCert.Firstname_new;
            cert.HouseNumber = tempCert.HouseNumber;
            cert.IdentityDocumentIssued = tempCert.IdentityDocumentIssued;
            cert.IdentityDocumentIssued_new = tempCert.IdentityDocumentIssued_new;
            cert.IdentityDocumentIssueDate = tempCert.IdentityDocumentIssueDate;
            cert.IdentityDocumentIssueDate_new = tempCert.IdentityDocumentIssueDate_new;
            cert.IdentityDocumentNum = tempCert.IdentityDocumentNum;
            cert.IdentityDocumentNum_new = tempCert.IdentityDocumentNum_new;
            cert.IdentityDocumentNumber = tempCert.IdentityDocumentNumber;
            cert.IdentityDocumentSerie = tempCert.IdentityDocumentSerie;
            cert.IdentityDocumentSerie_new = tempCert.IdentityDocumentSerie_new;
            cert.IdentityDocumentTypeCode = tempCert.IdentityDocumentTypeCode;
            cert.IdentityDocumentTypeCode_new = tempCert.IdentityDocumentTypeCode_new;
            cert.IdentityDocumentTypeName = tempCert.IdentityDocumentTypeName;
            cert.Inn = tempCert.Inn;
            cert.Inspectorate_Id = tempCert.Inspectorate_Id;
            cert.InspectorateName = tempCert.InspectorateName;
            cert.InspectorateName_new = tempCert.InspectorateName_new;
            cert.InspectorName = tempCert.InspectorName;
            cert.IsDisposed = tempCert.IsDisposed;
            cert.IsTemp = tempCert.IsTemp;
            cert.IsTemp_new = tempCert.IsTemp_new;
            cert.Medical = tempCert.Medical;
            cert.Middlename = tempCert.Middlename;
            cert.Middlename_new = tempCert.Middlename_new;
            cert.Number = tempCert.Number;
            cert.Number_new = tempCert.Number_new;
            cert.OperationDate = tempCert.OperationDate;
            cert.OperationDate_new = tempCert.OperationDate_new;
            cert.Person_Id = tempCert.Person_Id;
            // RecordEditType is copied together with the _new columns, so the marking and the _new
            // values come from the same source.
            cert.RecordEditType = tempCert.RecordEditType;
            cert.Region = tempCert.Region;
            cert.RegionCode = tempCert.RegionCode;
            cert.RegionDistrict = tempCert.RegionDistrict;
            cert.Serie = tempCert.Serie;
            cert.Serie_new = tempCert.Serie_new;
            cert.Sex = tempCert.Sex;
            cert.SpecialNotes = tempCert.SpecialNotes;
            cert.SpecialNotes_new = tempCert.SpecialNotes_new;
            cert.Street = tempCert.Street;
            cert.Surname = tempCert.Surname;
            cert.Surname_new = tempCert.Surname_new;
            // UsmtExportDate is copied from the source rather than set to the current time, unlike
            // the temp-registration methods above.
            cert.UsmtExportDate = tempCert.UsmtExportDate;
            cert.Village = tempCert.Village;
            cert.ZipCode = tempCert.ZipCode;
        }

        /// <summary>
        /// Mirror of UpdateCertificateFromTempCertificate with source and target swapped. It
        /// overwrites the same fields of tempCert, including ConfirmStatus and RecordEditType, and
        /// assigns no key. Calling both on the same pair, one after the other, leaves them equal in
        /// every listed field. Each side also keeps its own source flag set.
        /// </summary>
        private void UpdateTempCertificateFromCertificate(USMTReportFederalCertificateSet cert, USMTReportFederalTempCertificateSet tempCert)
        {
            // The field copy below touches neither this flag nor cert's
            // CreatedFromTempCertificate, so the two markers are independent.
            tempCert.CreatedFromCertificate = true;

            tempCert.Address = cert.Address;
            tempCert.Address_new = cert.Address_new;
            tempCert.AI = cert.AI;
            tempCert.AI_new = cert.AI_new;
            tempCert.AII = cert.AII;
            tempCert.AII_new = cert.AII_new;
            tempCert.AIII = cert.AIII;
            tempCert.AIII_new = cert.AIII_new;
            tempCert.AIV = cert.AIV;
            tempCert.AIV_new = cert.AIV_new;
            tempCert.ApartmentNumber = cert.ApartmentNumber;
            tempCert.B = cert.B;
            tempCert.B_new = cert.B_new;
            tempCert.BaseDocuments = cert.BaseDocuments;
            tempCert.BirthDate = cert.BirthDate;
            tempCert.BirthPlace = cert.BirthPlace;
            tempCert.Building = cert.Building;
            tempCert.C = cert.C;
            tempCert.C_new = cert.C_new;
            tempCert.CitizenshipCode = cert.CitizenshipCode;
            tempCert.City = cert.City;
            tempCert.CityDistrict = cert.CityDistrict;
            // The status is carried over as is, so tempCert takes cert's confirmation state
            // instead of starting again from New.
            tempCert.ConfirmStatus = cert.ConfirmStatus;
            tempCert.D = cert.D;
            tempCert.D_new = cert.D_new;
            tempCert.E = cert.E;
            tempCert.E_new = cert.E_new;
            tempCert.EndDate = cert.EndDate;
            tempCert.EndDate_new = cert.EndDate_new;
            tempCert.F = cert.F;
            tempCert.F_new = cert.F_new;
            tempCert.Firstname = cert.Firstname;
            tempCert.Firstname_new = cert.Firstname_new;
            tempCert.HouseNumber = cert.HouseNumber;
            tempCert.IdentityDocumentIssued = cert.IdentityDocumentIssued;
            tempCert.IdentityDocumentIssued_new = cert.IdentityDocumentIssued_new;
            tempCert.IdentityDocumentIssueDate = cert.IdentityDocumentIssueDate;
            tempCert.IdentityDocumentIssueDate_new = cert.IdentityDocumentIssueDate_new;
            tempCert.IdentityDocumentNum = cert.IdentityDocumentNum;
            tempCert.IdentityDocumentNum_new = cert.IdentityDocumentNum_new;
            tempCert.IdentityDocumentNumber = cert.IdentityDocumentNumber;
            tempCert.IdentityDocumentSerie = cert.IdentityDocumentSerie;
            tempCert.IdentityDocumentSerie_new = cert.IdentityDocumentSerie_new;
            tempCert.IdentityDocumentTypeCode = cert.IdentityDocumentTypeCode;
            tempCert.IdentityDocumentTypeCode_new = cert.IdentityDocumentTypeCode_new;
            tempCert.IdentityDocumentTypeName = cert.IdentityDocumentTypeName;
            tempCert.Inn = cert.Inn;
            tempCert.Inspectorate_Id = cert.Inspectorate_Id;
            tempCert.InspectorateName = cert.InspectorateName;
            tempCert.InspectorateName_new = cert.InspectorateName_new;
            tempCert.InspectorName = cert.InspectorName;
            tempCert.IsDisposed = cert.IsDisposed;
            tempCert.IsTemp = cert.IsTemp;
            tempCert.IsTemp_new = cert.IsTemp_new;
            tempCert.Medical = cert.Medical;
            tempCert.Middlename = cert.Middlename;
            tempCert.Middlename_new = cert.Middlename_new;
            tempCert.Number = cert.Number;
            tempCert.Number_new = cert.Number_new;
            tempCert.OperationDate = cert.OperationDate;
            tempCert.OperationDate_new = cert.OperationDate_new;
            tempCert.Person_Id = cert.Person_Id;
            // RecordEditType moves with the _new columns here as well, so tempCert reads as edited
            // exactly when cert did.
            tempCert.RecordEditType = cert.RecordEditType;
            tempCert.Region = cert.Region;
            tempCert.RegionCode = cert.RegionCode;
            tempCert.RegionDistrict = cert.RegionDistrict;
            tempCert.Serie = cert.Serie;
            tempCert.Serie_new = cert.Serie_new;
            tempCert.Sex = cert.Sex;
            tempCert.SpecialNotes = cert.SpecialNotes;
            tempCert.SpecialNotes_new = cert.SpecialNotes_new;
            tempCert.Street = cert.Street;
            tempCert.Surname = cert.Surname;
            tempCert.Surname_new = cert.Surname_new;
            // The source's export time is kept, not refreshed, matching the opposite copy above.
            tempCert.UsmtExportDate = cert.UsmtExportDate;
            tempCert.Village = cert.Village;
            tempCert.ZipCode = cert.ZipCode;
        }
    }
}

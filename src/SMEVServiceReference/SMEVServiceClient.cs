namespace IS.DaldeNia.Platform.DAL.Common.SMEVServiceReference {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SMEVServiceClient : System.ServiceModel.ClientBase<ISMEVService>, ISMEVService {
        public SMEVServiceClient() {
        }
        
        public SMEVServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SMEVServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SMEVServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SMEVServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string FSSPRequest(long administrativeViolation_id, long inspector_id, string recpBank, string recpBIK, string personalAccount) {
            return base.Channel.FSSPRequest(administrativeViolation_id, inspector_id, recpBank, recpBIK, personalAccount);
        }
        
        public string FSSPRequestMain(byte[] zipQuery, string zipName, string typeQuery, string mainDocumentNumber, string fssp_senderdepartment, string fssp_receiverdepartment, string DocumentCaseNumber, string externalKey) {
            return base.Channel.FSSPRequestMain(zipQuery, zipName, typeQuery, mainDocumentNumber, fssp_senderdepartment, fssp_receiverdepartment, DocumentCaseNumber, externalKey);
        }
        
        public string FSSPRequestMainCancel(byte[] zipQuery, string zipName, string typeQuery, string mainDocumentNumber, string fssp_senderdepartment, string fssp_receiverdepartment, string DocumentCaseNumber, string externalKey, int typeCancel) {
            return base.Channel.FSSPRequestMainCancel(zipQuery, zipName, typeQuery, mainDocumentNumber, fssp_senderdepartment, fssp_receiverdepartment, DocumentCaseNumber, externalKey, typeCancel);
        }
        
        public string SendRequestSmev3(string requestXml, string typeQuery) {
            return base.Channel.SendRequestSmev3(requestXml, typeQuery);
        }
        
        public string GetRequestSmev3(string path) {
            return base.Channel.GetRequestSmev3(path);
        }
        
        public string SendResponseSmev3(string responseXml, string replyTo) {
            return base.Channel.SendResponseSmev3(responseXml, replyTo);
        }
        
        public string RequestReplaceGISGMPCertificate(string thumbprint) {
            return base.Channel.RequestReplaceGISGMPCertificate(thumbprint);
        }
        
        public string FSSPRequestCancel(long FSSPRequestService_Id, long inspector_Id, string reason, string reasonShort, int type, System.Nullable<decimal> sum, System.Nullable<System.DateTime> payDate) {
            return base.Channel.FSSPRequestCancel(FSSPRequestService_Id, inspector_Id, reason, reasonShort, type, sum, payDate);
        }
        
        public string FSSPRequestPaing(long FSSPRequestService_Id, long inspector_Id, decimal paySum, string pDNum, System.DateTime pDDate) {
            return base.Channel.FSSPRequestPaing(FSSPRequestService_Id, inspector_Id, paySum, pDNum, pDDate);
        }
        
        public byte[] SignEsiaMessage(byte[] msgBytes) {
            return base.Channel.SignEsiaMessage(msgBytes);
        }
        
        public byte[] GetCadesSign(string base64Message, string signedXml) {
            return base.Channel.GetCadesSign(base64Message, signedXml);
        }
        
        public string SetStatusEPGUSmev3(string pguId, string inspectorName, string comment, System.DateTime statusDate, long statusCode, int inspectorateCode) {
            return base.Channel.SetStatusEPGUSmev3(pguId, inspectorName, comment, statusDate, statusCode, inspectorateCode);
        }
        
        public string SendRevisionPlanToERP(long planId) {
            return base.Channel.SendRevisionPlanToERP(planId);
        }
        
        public void SendAnnulmentQuittance(string chargeIdentifire, string[] paymentIdentifire, System.Nullable<long> inspectorId) {
            base.Channel.SendAnnulmentQuittance(chargeIdentifire, paymentIdentifire, inspectorId);
        }
        
        public void SendAnnulmentQuittanceWithoutPayment(string chargeIdentifire, System.Nullable<long> inspectorId) {
            base.Channel.SendAnnulmentQuittanceWithoutPayment(chargeIdentifire, inspectorId);
        }
        
        public string GetRefundId(long id, System.DateTime refundDate) {
            return base.Channel.GetRefundId(id, refundDate);
        }
        
        public void RequestPaymentsByPayment(string paymentId, System.Nullable<long> inspectorId) {
            base.Channel.RequestPaymentsByPayment(paymentId, inspectorId);
        }
        
        public byte[] GetDocument(out string documentTitle, string path, IS.DaldeNia.Platform.Core.Data.Consts.EnumFileModelType enumFileModelType) {
            return base.Channel.GetDocument(out documentTitle, path, enumFileModelType);
        }
        
        public string GetChargeBillId(long id) {
            return base.Channel.GetChargeBillId(id);
        }
        
        public long FederalLicenseRequest(string INN, string OGRN, long inspector_Id, System.Nullable<long> person_Id, string pguId) {
            return base.Channel.FederalLicenseRequest(INN, OGRN, inspector_Id, person_Id, pguId);
        }
        
        public long AccreditationeRequest(string number, long inspector_Id, System.Nullable<long> person_Id, bool IsDeclaration) {
            return base.Channel.AccreditationeRequest(number, inspector_Id, person_Id, IsDeclaration);
        }
        
        public long FNSRequest(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string epguId, string INN, string OGRN, string OGRIN) {
            return base.Channel.FNSRequest(isUL, inspector_Id, person_Id, epguId, INN, OGRN, OGRIN);
        }
        
        public long FNSRequestSmev3(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string epguId, string INN, string OGRN, string path) {
            return base.Channel.FNSRequestSmev3(isUL, inspector_Id, person_Id, epguId, INN, OGRN, path);
        }
        
        public string GetResponseSmev3(out string type, bool flagTest, string id, string path, bool isUNP) {
            return base.Channel.GetResponseSmev3(out type, flagTest, id, path, isUNP);
        }
        
        public string GetStatusRequestSmev3(out string type, bool flagTest, string id, string path) {
            return base.Channel.GetStatusRequestSmev3(out type, flagTest, id, path);
        }
        
        public bool Smev3Confirm(string messageId) {
            return base.Channel.Smev3Confirm(messageId);
        }
        
        public long MVDRequestSmev3(System.Nullable<long> person_id, long inspector_id, string epgu_id, string name, string surname, string lastname, System.Nullable<System.DateTime> birthDate, string path, string regPointNum) {
            return base.Channel.MVDRequestSmev3(person_id, inspector_id, epgu_id, name, surname, lastname, birthDate, path, regPointNum);
        }
        
        public long FederalLicenseRequestSmev3(string inn, string ogrn, System.Nullable<long> person_id, long inspector_id, string epgu_id, string path) {
            return base.Channel.FederalLicenseRequestSmev3(inn, ogrn, person_id, inspector_id, epgu_id, path);
        }
        
        public long AccreditationRequestSmev3(string number, System.Nullable<long> person_id, long inspector_id, bool isDeclaration, string path) {
            return base.Channel.AccreditationRequestSmev3(number, person_id, inspector_id, isDeclaration, path);
        }
        
        public long FNSFullRequest(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string epguId, string INN, string OGRN, string OGRIN) {
            return base.Channel.FNSFullRequest(isUL, inspector_Id, person_Id, epguId, INN, OGRN, OGRIN);
        }
        
        public long GetFNSResponse(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string querySmev_Id, System.Nullable<long> query_Id) {
            return base.Channel.GetFNSResponse(isUL, inspector_Id, person_Id, querySmev_Id, query_Id);
        }
        
        public long GetFNSFullResponse(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string querySmev_Id, System.Nullable<long> query_Id) {
            return base.Channel.GetFNSFullResponse(isUL, inspector_Id, person_Id, querySmev_Id, query_Id);
        }
        
        public long FNSRequestShafl(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string epguId, string INN, string OGRN, string OGRIN) {
            return base.Channel.FNSRequestShafl(isUL, inspector_Id, person_Id, epguId, INN, OGRN, OGRIN);
        }
        
        public long FNSRequestFullShafl(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string epguId, string INN, string OGRN, string OGRIN) {
            return base.Channel.FNSRequestFullShafl(isUL, inspector_Id, person_Id, epguId, INN, OGRN, OGRIN);
        }
        
        public void FNSRequestShaflClearQueries() {
            base.Channel.FNSRequestShaflClearQueries();
        }
        
        public long GetFNSResponseShafl() {
            return base.Channel.GetFNSResponseShafl();
        }
        
        public string GetRequestPaymentsFullMessage(string[] payerIDentifier, string[] chargeIdentifier, System.Nullable<System.DateTime> beginDate, System.Nullable<System.DateTime> endDate) {
            return base.Channel.GetRequestPaymentsFullMessage(payerIDentifier, chargeIdentifier, beginDate, endDate);
        }
        
        public string GetRequestQuittancesFullMessage(string[] payerIDentifier, string[] chargeIdentifier, System.Nullable<System.DateTime> beginDate, System.Nullable<System.DateTime> endDate) {
            return base.Channel.GetRequestQuittancesFullMessage(payerIDentifier, chargeIdentifier, beginDate, endDate);
        }
        
        public string GetRequestCatalogMessage() {
            return base.Channel.GetRequestCatalogMessage();
        }
        
        public string RequestCatalogSigned(string signedXml) {
            return base.Channel.RequestCatalogSigned(signedXml);
        }
        
        public string GetRequestPaymentsByChargeMessage(string chargeIdentifier) {
            return base.Channel.GetRequestPaymentsByChargeMessage(chargeIdentifier);
        }
        
        public string GetRequestQuittancesByChargeMessage(string chargeIdentifier) {
            return base.Channel.GetRequestQuittancesByChargeMessage(chargeIdentifier);
        }
        
        public string GetRequestPaymentsByPeriodMessage(System.Nullable<System.DateTime> beginDate, System.Nullable<System.DateTime> endDate) {
            return base.Channel.GetRequestPaymentsByPeriodMessage(beginDate, endDate);
        }
        
        public string GetRequestQuittancesByPeriodMessage(System.Nullable<System.DateTime> beginDate, System.Nullable<System.DateTime> endDate) {
            return base.Channel.GetRequestQuittancesByPeriodMessage(beginDate, endDate);
        }
        
        public string GetRequestPaymentsOnListIdentifireMessage(string[] payerIdentifiers, System.Nullable<System.DateTime> startDate) {
            return base.Channel.GetRequestPaymentsOnListIdentifireMessage(payerIdentifiers, startDate);
        }
        
        public string GetRequestQuittancesOnListIdentifireMessage(string[] payerIdentifiers, System.Nullable<System.DateTime> startDate) {
            return base.Channel.GetRequestQuittancesOnListIdentifireMessage(payerIdentifiers, startDate);
        }
        
        public System.Nullable<long> SendQuittance(string chargeIdentifire, string[] paymentIdentifire, System.Nullable<long> inspectorId) {
            return base.Channel.SendQuittance(chargeIdentifire, paymentIdentifire, inspectorId);
        }
        
        public void SendQuittanceWithoutPayment(string chargeIdentifire, System.Nullable<long> inspectorId) {
            base.Channel.SendQuittanceWithoutPayment(chargeIdentifire, inspectorId);
        }
        
        public long RequestAdministrativeViolation(bool isUL, long inspector_Id, System.Nullable<long> person_Id, System.Nullable<long> operation_Id, string epguId, System.Nullable<System.DateTime> birthdate, string driverLicenseNum, string surname, string firstName, string middleName, string numDoc, string GRZ, string uniqNumber) {
            return base.Channel.RequestAdministrativeViolation(isUL, inspector_Id, person_Id, operation_Id, epguId, birthdate, driverLicenseNum, surname, firstName, middleName, numDoc, GRZ, uniqNumber);
        }
        
        public long GetAdministrativeViolationResponse(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string querySmev_Id, System.Nullable<long> query_Id) {
            return base.Channel.GetAdministrativeViolationResponse(isUL, inspector_Id, person_Id, querySmev_Id, query_Id);
        }
        
        public int RequestCharges(string payerIdentifier) {
            return base.Channel.RequestCharges(payerIdentifier);
        }
        
        public int RequestChargesOnListIdentifire(string[] payerIdentifiers) {
            return base.Channel.RequestChargesOnListIdentifire(payerIdentifiers);
        }
        
        public int RequestChargeStatus(string[] chargeIdentifiers) {
            return base.Channel.RequestChargeStatus(chargeIdentifiers);
        }
        
        public string CheckPackage(string packageId) {
            return base.Channel.CheckPackage(packageId);
        }
        
        public string CheckPackageClientSigned(string signedXml, string packageId) {
            return base.Channel.CheckPackageClientSigned(signedXml, packageId);
        }
        
        public string GetCheckPackageMessage(string packageId) {
            return base.Channel.GetCheckPackageMessage(packageId);
        }
        
        public SMEVServiceGISGMPInfo GetGisGmpInfo() {
            return base.Channel.GetGisGmpInfo();
        }
        
        public SMEVServiceGISGMPInfo GetGisGmpInfoWithSession(System.Nullable<long> netMachineId) {
            return base.Channel.GetGisGmpInfoWithSession(netMachineId);
        }
        
        public void SetGisGmpInfo(SMEVServiceGISGMPInfo info) {
            base.Channel.SetGisGmpInfo(info);
        }
        
        public long RequestPaymentsShafl(string payerIdentifier, long inspector_Id, System.Nullable<long> person_Id, bool isUL, string epguId) {
            return base.Channel.RequestPaymentsShafl(payerIdentifier, inspector_Id, person_Id, isUL, epguId);
        }
        
        public long GetAdministrativeViolationShafl(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string epguId, System.Nullable<System.DateTime> birthdate, string driverLicenseNum, string surname, string firstName, string middleName, string numDoc, string GRZ, string uniqNumber) {
            return base.Channel.GetAdministrativeViolationShafl(isUL, inspector_Id, person_Id, epguId, birthdate, driverLicenseNum, surname, firstName, middleName, numDoc, GRZ, uniqNumber);
        }
        
        public long FederalLicenseRequestShafl(string INN, string OGRN, long inspector_Id, System.Nullable<long> person_Id, string epguId) {
            return base.Channel.FederalLicenseRequestShafl(INN, OGRN, inspector_Id, person_Id, epguId);
        }
        
        public long AccreditationeRequestShafl(string number, long inspector_Id, System.Nullable<long> person_Id, bool IsDeclaration, string pguId) {
            return base.Channel.AccreditationeRequestShafl(number, inspector_Id, person_Id, IsDeclaration, pguId);
        }
        
        public long RosRegisterULShafl(long inspector_Id, System.Nullable<long> person_Id, string pguId, string INN, string OGRN, string nameUL) {
            return base.Channel.RosRegisterULShafl(inspector_Id, person_Id, pguId, INN, OGRN, nameUL);
        }
        
        public string RosregisterStatusRequest(string request_id) {
            return base.Channel.RosregisterStatusRequest(request_id);
        }
        
        public long RosRegisterByPerson(long inspector_id, long person_id, string inn, System.DateTime inn_issue_date, int quantity, int quantity_sheet, string ogrn, string name, string owner_egrp_identifier, string declarant_egrp_identifier) {
            return base.Channel.RosRegisterByPerson(inspector_id, person_id, inn, inn_issue_date, quantity, quantity_sheet, ogrn, name, owner_egrp_identifier, declarant_egrp_identifier);
        }
        
        public AnswerForSharePoint AddChargeFromPguPhysical(string surname, string name, string middlename, string address, int docCode, string serie, string number, string inn, string snils, int inspectorateCode, string service, int cost, string kbk, string articleviolation) {
            return base.Channel.AddChargeFromPguPhysical(surname, name, middlename, address, docCode, serie, number, inn, snils, inspectorateCode, service, cost, kbk, articleviolation);
        }
        
        public AnswerForSharePoint AddChargeFromSharePointPhysical(string surname, string name, string middlename, string address, string docType, string serie, string number, string inn, string snils, string service, string inspectorate, string cost, string kbk) {
            return base.Channel.AddChargeFromSharePointPhysical(surname, name, middlename, address, docType, serie, number, inn, snils, service, inspectorate, cost, kbk);
        }
        
        public AnswerForSharePoint AddChargeFromPguJuridical(string name, string address, string kpp, string inn, int inspectorateCode, string service, int cost, string kbk, string articleviolation) {
            return base.Channel.AddChargeFromPguJuridical(name, address, kpp, inn, inspectorateCode, service, cost, kbk, articleviolation);
        }
        
        public AnswerForSharePoint AddChargeFromSharePointJuridical(string name, string address, string kpp, string inn, string inspectorate, string service, string cost, string kbk) {
            return base.Channel.AddChargeFromSharePointJuridical(name, address, kpp, inn, inspectorate, service, cost, kbk);
        }
        
        public AnswerForSharePoint AddChargeFromPguPhysicalWithOkato(string surname, string name, string middlename, string address, int docCode, string serie, string number, string inn, string snils, int inspectorateCode, string service, int cost, string kbk, string articleviolation, string okato) {
            return base.Channel.AddChargeFromPguPhysicalWithOkato(surname, name, middlename, address, docCode, serie, number, inn, snils, inspectorateCode, service, cost, kbk, articleviolation, okato);
        }
        
        public AnswerForSharePoint AddChargeFromSharePointPhysicalWithOkato(string surname, string name, string middlename, string address, string docType, string serie, string number, string inn, string snils, string service, string inspectorate, string cost, string kbk, string okato, System.Nullable<int> inspectorateCode) {
            return base.Channel.AddChargeFromSharePointPhysicalWithOkato(surname, name, middlename, address, docType, serie, number, inn, snils, service, inspectorate, cost, kbk, okato, inspectorateCode);
        }
        
        public AnswerForSharePoint AddChargeFromPguJuridicalWithOkato(string name, string address, string kpp, string inn, int inspectorateCode, string service, int cost, string kbk, string articleviolation, string okato) {
            return base.Channel.AddChargeFromPguJuridicalWithOkato(name, address, kpp, inn, inspectorateCode, service, cost, kbk, articleviolation, okato);
        }
        
        public AnswerForSharePoint AddChargeFromSharePointJuridicalWithOkato(string name, string address, string kpp, string inn, string inspectorate, string service, string cost, string kbk, string okato, System.Nullable<int> inspectorateCode) {
            return base.Channel.AddChargeFromSharePointJuridicalWithOkato(name, address, kpp, inn, inspectorate, service, cost, kbk, okato, inspectorateCode);
        }
        
        public string[] GetInspectorates() {
            return base.Channel.GetInspectorates();
        }
        
        public string[] GetDocumentTypes() {
            return base.Channel.GetDocumentTypes();
        }
        
        public SMEVServiceParsedService[] GetServices() {
            return base.Channel.GetServices();
        }
        
        public string GetVersion() {
            return base.Channel.GetVersion();
        }
        
        public string[] GetArticleViolations(bool isFL) {
            return base.Channel.GetArticleViolations(isFL);
        }
        
        public int RequestServiceCatalog() {
            return base.Channel.RequestServiceCatalog();
        }
        
        public void AddClientSignedServiceCatalog(string signedXml) {
            base.Channel.AddClientSignedServiceCatalog(signedXml);
        }
        
        public string ClientRequestQuittanceChargeStatus(string signedXml) {
            return base.Channel.ClientRequestQuittanceChargeStatus(signedXml);
        }
        
        public System.IO.Stream GetFile(string path, IS.DaldeNia.Platform.Core.Data.Consts.EnumFileModelType enumFileModelType) {
            return base.Channel.GetFile(path, enumFileModelType);
        }
        
        public string SendFile(byte[] byteArray, string operationType, string extention, IS.DaldeNia.Platform.Core.Data.Consts.EnumFileModelType enumFileModelType) {
            return base.Channel.SendFile(byteArray, operationType, extention, enumFileModelType);
        }
        
        public string SendFileWithDocumentType(byte[] byteArray, string objectType, string extention, IS.DaldeNia.Platform.Core.Data.Consts.EnumFileModelType fileType, string pguId) {
            return base.Channel.SendFileWithDocumentType(byteArray, objectType, extention, fileType, pguId);
        }
    }
}

namespace IS.DaldeNia.Platform.DAL.Common.SMEVServiceReference {
    using System;


[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(ConfigurationName="SMEVServiceReference.ISMEVService")]
public interface ISMEVService
{
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/FSSPRequest", ReplyAction="http://tempuri.org/ISMEVService/FSSPRequestResponse")]
    string FSSPRequest(long administrativeViolation_id, long inspector_id, string recpBank, string recpBIK, string personalAccount);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/FSSPRequestMain", ReplyAction="http://tempuri.org/ISMEVService/FSSPRequestMainResponse")]
    string FSSPRequestMain(byte[] zipQuery, string zipName, string typeQuery, string mainDocumentNumber, string fssp_senderdepartment, string fssp_receiverdepartment, string DocumentCaseNumber, string externalKey);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/FSSPRequestMainCancel", ReplyAction="http://tempuri.org/ISMEVService/FSSPRequestMainCancelResponse")]
    string FSSPRequestMainCancel(byte[] zipQuery, string zipName, string typeQuery, string mainDocumentNumber, string fssp_senderdepartment, string fssp_receiverdepartment, string DocumentCaseNumber, string externalKey, int typeCancel);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/SendRequestSmev3", ReplyAction="http://tempuri.org/ISMEVService/SendRequestSmev3Response")]
    string SendRequestSmev3(string requestXml, string typeQuery);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetRequestSmev3", ReplyAction="http://tempuri.org/ISMEVService/GetRequestSmev3Response")]
    string GetRequestSmev3(string path);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/SendResponseSmev3", ReplyAction="http://tempuri.org/ISMEVService/SendResponseSmev3Response")]
    string SendResponseSmev3(string responseXml, string replyTo);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/RequestReplaceGISGMPCertificate", ReplyAction="http://tempuri.org/ISMEVService/RequestReplaceGISGMPCertificateResponse")]
    string RequestReplaceGISGMPCertificate(string thumbprint);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/FSSPRequestCancel", ReplyAction="http://tempuri.org/ISMEVService/FSSPRequestCancelResponse")]
    string FSSPRequestCancel(long FSSPRequestService_Id, long inspector_Id, string reason, string reasonShort, int type, System.Nullable<decimal> sum, System.Nullable<System.DateTime> payDate);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/FSSPRequestPaing", ReplyAction="http://tempuri.org/ISMEVService/FSSPRequestPaingResponse")]
    string FSSPRequestPaing(long FSSPRequestService_Id, long inspector_Id, decimal paySum, string pDNum, System.DateTime pDDate);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/SignEsiaMessage", ReplyAction="http://tempuri.org/ISMEVService/SignEsiaMessageResponse")]
    byte[] SignEsiaMessage(byte[] msgBytes);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetCadesSign", ReplyAction="http://tempuri.org/ISMEVService/GetCadesSignResponse")]
    byte[] GetCadesSign(string base64Message, string signedXml);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/SetStatusEPGUSmev3", ReplyAction="http://tempuri.org/ISMEVService/SetStatusEPGUSmev3Response")]
    string SetStatusEPGUSmev3(string pguId, string inspectorName, string comment, System.DateTime statusDate, long statusCode, int inspectorateCode);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/SendRevisionPlanToERP", ReplyAction="http://tempuri.org/ISMEVService/SendRevisionPlanToERPResponse")]
    string SendRevisionPlanToERP(long planId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/SendAnnulmentQuittance", ReplyAction="http://tempuri.org/ISMEVService/SendAnnulmentQuittanceResponse")]
    void SendAnnulmentQuittance(string chargeIdentifire, string[] paymentIdentifire, System.Nullable<long> inspectorId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/SendAnnulmentQuittanceWithoutPayment", ReplyAction="http://tempuri.org/ISMEVService/SendAnnulmentQuittanceWithoutPaymentResponse")]
    void SendAnnulmentQuittanceWithoutPayment(string chargeIdentifire, System.Nullable<long> inspectorId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetRefundId", ReplyAction="http://tempuri.org/ISMEVService/GetRefundIdResponse")]
    string GetRefundId(long id, System.DateTime refundDate);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/RequestPaymentsByPayment", ReplyAction="http://tempuri.org/ISMEVService/RequestPaymentsByPaymentResponse")]
    void RequestPaymentsByPayment(string paymentId, System.Nullable<long> inspectorId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetDocument", ReplyAction="http://tempuri.org/ISMEVService/GetDocumentResponse")]
    byte[] GetDocument(out string documentTitle, string path, IS.DaldeNia.Platform.Core.Data.Consts.EnumFileModelType enumFileModelType);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetChargeBillId", ReplyAction="http://tempuri.org/ISMEVService/GetChargeBillIdResponse")]
    string GetChargeBillId(long id);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/FederalLicenseRequest", ReplyAction="http://tempuri.org/ISMEVService/FederalLicenseRequestResponse")]
    long FederalLicenseRequest(string INN, string OGRN, long inspector_Id, System.Nullable<long> person_Id, string pguId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/AccreditationeRequest", ReplyAction="http://tempuri.org/ISMEVService/AccreditationeRequestResponse")]
    long AccreditationeRequest(string number, long inspector_Id, System.Nullable<long> person_Id, bool IsDeclaration);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/FNSRequest", ReplyAction="http://tempuri.org/ISMEVService/FNSRequestResponse")]
    long FNSRequest(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string epguId, string INN, string OGRN, string OGRIN);

    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/FNSRequestSmev3", ReplyAction="http://tempuri.org/ISMEVService/FNSRequestSmev3Response")]
    long FNSRequestSmev3(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string epguId, string INN, string OGRN, string path);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetResponseSmev3", ReplyAction="http://tempuri.org/ISMEVService/GetResponseSmev3Response")]
    string GetResponseSmev3(out string type, bool flagTest, string id, string path, bool isUNP);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetStatusRequestSmev3", ReplyAction="http://tempuri.org/ISMEVService/GetStatusRequestSmev3Response")]
    string GetStatusRequestSmev3(out string type, bool flagTest, string id, string path);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/Smev3Confirm", ReplyAction="http://tempuri.org/ISMEVService/Smev3ConfirmResponse")]
    bool Smev3Confirm(string messageId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/MVDRequestSmev3", ReplyAction="http://tempuri.org/ISMEVService/MVDRequestSmev3Response")]
    long MVDRequestSmev3(System.Nullable<long> person_id, long inspector_id, string epgu_id, string name, string surname, string lastname, System.Nullable<System.DateTime> birthDate, string path, string regPointNum);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/FederalLicenseRequestSmev3", ReplyAction="http://tempuri.org/ISMEVService/FederalLicenseRequestSmev3Response")]
    long FederalLicenseRequestSmev3(string inn, string ogrn, System.Nullable<long> person_id, long inspector_id, string epgu_id, string path);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/AccreditationRequestSmev3", ReplyAction="http://tempuri.org/ISMEVService/AccreditationRequestSmev3Response")]
    long AccreditationRequestSmev3(string number, System.Nullable<long> person_id, long inspector_id, bool isDeclaration, string path);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/FNSFullRequest", ReplyAction="http://tempuri.org/ISMEVService/FNSFullRequestResponse")]
    long FNSFullRequest(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string epguId, string INN, string OGRN, string OGRIN);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetFNSResponse", ReplyAction="http://tempuri.org/ISMEVService/GetFNSResponseResponse")]
    long GetFNSResponse(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string querySmev_Id, System.Nullable<long> query_Id);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetFNSFullResponse", ReplyAction="http://tempuri.org/ISMEVService/GetFNSFullResponseResponse")]
    long GetFNSFullResponse(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string querySmev_Id, System.Nullable<long> query_Id);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/FNSRequestShafl", ReplyAction="http://tempuri.org/ISMEVService/FNSRequestShaflResponse")]
    long FNSRequestShafl(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string epguId, string INN, string OGRN, string OGRIN);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/FNSRequestFullShafl", ReplyAction="http://tempuri.org/ISMEVService/FNSRequestFullShaflResponse")]
    long FNSRequestFullShafl(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string epguId, string INN, string OGRN, string OGRIN);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/FNSRequestShaflClearQueries", ReplyAction="http://tempuri.org/ISMEVService/FNSRequestShaflClearQueriesResponse")]
    void FNSRequestShaflClearQueries();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetFNSResponseShafl", ReplyAction="http://tempuri.org/ISMEVService/GetFNSResponseShaflResponse")]
    long GetFNSResponseShafl();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetRequestPaymentsFullMessage", ReplyAction="http://tempuri.org/ISMEVService/GetRequestPaymentsFullMessageResponse")]
    string GetRequestPaymentsFullMessage(string[] payerIDentifier, string[] chargeIdentifier, System.Nullable<System.DateTime> beginDate, System.Nullable<System.DateTime> endDate);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetRequestQuittancesFullMessage", ReplyAction="http://tempuri.org/ISMEVService/GetRequestQuittancesFullMessageResponse")]
    string GetRequestQuittancesFullMessage(string[] payerIDentifier, string[] chargeIdentifier, System.Nullable<System.DateTime> beginDate, System.Nullable<System.DateTime> endDate);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetRequestCatalogMessage", ReplyAction="http://tempuri.org/ISMEVService/GetRequestCatalogMessageResponse")]
    string GetRequestCatalogMessage();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/RequestCatalogSigned", ReplyAction="http://tempuri.org/ISMEVService/RequestCatalogSignedResponse")]
    string RequestCatalogSigned(string signedXml);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetRequestPaymentsByChargeMessage", ReplyAction="http://tempuri.org/ISMEVService/GetRequestPaymentsByChargeMessageResponse")]
    string GetRequestPaymentsByChargeMessage(string chargeIdentifier);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetRequestQuittancesByChargeMessage", ReplyAction="http://tempuri.org/ISMEVService/GetRequestQuittancesByChargeMessageResponse")]
    string GetRequestQuittancesByChargeMessage(string chargeIdentifier);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetRequestPaymentsByPeriodMessage", ReplyAction="http://tempuri.org/ISMEVService/GetRequestPaymentsByPeriodMessageResponse")]
    string GetRequestPaymentsByPeriodMessage(System.Nullable<System.DateTime> beginDate, System.Nullable<System.DateTime> endDate);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetRequestQuittancesByPeriodMessage", ReplyAction="http://tempuri.org/ISMEVService/GetRequestQuittancesByPeriodMessageResponse")]
    string GetRequestQuittancesByPeriodMessage(System.Nullable<System.DateTime> beginDate, System.Nullable<System.DateTime> endDate);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetRequestPaymentsOnListIdentifireMessage", ReplyAction="http://tempuri.org/ISMEVService/GetRequestPaymentsOnListIdentifireMessageResponse")]
    string GetRequestPaymentsOnListIdentifireMessage(string[] payerIdentifiers, System.Nullable<System.DateTime> startDate);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetRequestQuittancesOnListIdentifireMessage", ReplyAction="http://tempuri.org/ISMEVService/GetRequestQuittancesOnListIdentifireMessageResponse")]
    string GetRequestQuittancesOnListIdentifireMessage(string[] payerIdentifiers, System.Nullable<System.DateTime> startDate);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/SendQuittance", ReplyAction="http://tempuri.org/ISMEVService/SendQuittanceResponse")]
    [return: System.ServiceModel.MessageParameterAttribute(Name="smev_Id")]
    System.Nullable<long> SendQuittance(string chargeIdentifire, string[] paymentIdentifire, System.Nullable<long> inspectorId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/SendQuittanceWithoutPayment", ReplyAction="http://tempuri.org/ISMEVService/SendQuittanceWithoutPaymentResponse")]
    void SendQuittanceWithoutPayment(string chargeIdentifire, System.Nullable<long> inspectorId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/RequestAdministrativeViolation", ReplyAction="http://tempuri.org/ISMEVService/RequestAdministrativeViolationResponse")]
    long RequestAdministrativeViolation(bool isUL, long inspector_Id, System.Nullable<long> person_Id, System.Nullable<long> operation_Id, string epguId, System.Nullable<System.DateTime> birthdate, string driverLicenseNum, string surname, string firstName, string middleName, string numDoc, string GRZ, string uniqNumber);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetAdministrativeViolationResponse", ReplyAction="http://tempuri.org/ISMEVService/GetAdministrativeViolationResponseResponse")]
    long GetAdministrativeViolationResponse(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string querySmev_Id, System.Nullable<long> query_Id);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/RequestCharges", ReplyAction="http://tempuri.org/ISMEVService/RequestChargesResponse")]
    int RequestCharges(string payerIdentifier);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/RequestChargesOnListIdentifire", ReplyAction="http://tempuri.org/ISMEVService/RequestChargesOnListIdentifireResponse")]
    int RequestChargesOnListIdentifire(string[] payerIdentifiers);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/RequestChargeStatus", ReplyAction="http://tempuri.org/ISMEVService/RequestChargeStatusResponse")]
    int RequestChargeStatus(string[] chargeIdentifiers);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/CheckPackage", ReplyAction="http://tempuri.org/ISMEVService/CheckPackageResponse")]
    string CheckPackage(string packageId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/CheckPackageClientSigned", ReplyAction="http://tempuri.org/ISMEVService/CheckPackageClientSignedResponse")]
    string CheckPackageClientSigned(string signedXml, string packageId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetCheckPackageMessage", ReplyAction="http://tempuri.org/ISMEVService/GetCheckPackageMessageResponse")]
    string GetCheckPackageMessage(string packageId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetGisGmpInfo", ReplyAction="http://tempuri.org/ISMEVService/GetGisGmpInfoResponse")]
    IS.DaldeNia.Platform.DAL.Common.SMEVServiceReference.SMEVServiceGISGMPInfo GetGisGmpInfo();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetGisGmpInfoWithSession", ReplyAction="http://tempuri.org/ISMEVService/GetGisGmpInfoWithSessionResponse")]
    IS.DaldeNia.Platform.DAL.Common.SMEVServiceReference.SMEVServiceGISGMPInfo GetGisGmpInfoWithSession(System.Nullable<long> netMachineId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/SetGisGmpInfo", ReplyAction="http://tempuri.org/ISMEVService/SetGisGmpInfoResponse")]
    void SetGisGmpInfo(IS.DaldeNia.Platform.DAL.Common.SMEVServiceReference.SMEVServiceGISGMPInfo info);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/RequestPaymentsShafl", ReplyAction="http://tempuri.org/ISMEVService/RequestPaymentsShaflResponse")]
    long RequestPaymentsShafl(string payerIdentifier, long inspector_Id, System.Nullable<long> person_Id, bool isUL, string epguId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetAdministrativeViolationShafl", ReplyAction="http://tempuri.org/ISMEVService/GetAdministrativeViolationShaflResponse")]
    long GetAdministrativeViolationShafl(bool isUL, long inspector_Id, System.Nullable<long> person_Id, string epguId, System.Nullable<System.DateTime> birthdate, string driverLicenseNum, string surname, string firstName, string middleName, string numDoc, string GRZ, string uniqNumber);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/FederalLicenseRequestShafl", ReplyAction="http://tempuri.org/ISMEVService/FederalLicenseRequestShaflResponse")]
    long FederalLicenseRequestShafl(string INN, string OGRN, long inspector_Id, System.Nullable<long> person_Id, string epguId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/AccreditationeRequestShafl", ReplyAction="http://tempuri.org/ISMEVService/AccreditationeRequestShaflResponse")]
    long AccreditationeRequestShafl(string number, long inspector_Id, System.Nullable<long> person_Id, bool IsDeclaration, string pguId);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/RosRegisterULShafl", ReplyAction="http://tempuri.org/ISMEVService/RosRegisterULShaflResponse")]
    long RosRegisterULShafl(long inspector_Id, System.Nullable<long> person_Id, string pguId, string INN, string OGRN, string nameUL);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/RosregisterStatusRequest", ReplyAction="http://tempuri.org/ISMEVService/RosregisterStatusRequestResponse")]
    string RosregisterStatusRequest(string request_id);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/RosRegisterByPerson", ReplyAction="http://tempuri.org/ISMEVService/RosRegisterByPersonResponse")]
    long RosRegisterByPerson(long inspector_id, long person_id, string inn, System.DateTime inn_issue_date, int quantity, int quantity_sheet, string ogrn, string name, string owner_egrp_identifier, string declarant_egrp_identifier);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/AddChargeFromPguPhysical", ReplyAction="http://tempuri.org/ISMEVService/AddChargeFromPguPhysicalResponse")]
    IS.DaldeNia.Platform.DAL.Common.SMEVServiceReference.AnswerForSharePoint AddChargeFromPguPhysical(string surname, string name, string middlename, string address, int docCode, string serie, string number, string inn, string snils, int inspectorateCode, string service, int cost, string kbk, string articleviolation);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/AddChargeFromSharePointPhysical", ReplyAction="http://tempuri.org/ISMEVService/AddChargeFromSharePointPhysicalResponse")]
    IS.DaldeNia.Platform.DAL.Common.SMEVServiceReference.AnswerForSharePoint AddChargeFromSharePointPhysical(string surname, string name, string middlename, string address, string docType, string serie, string number, string inn, string snils, string service, string inspectorate, string cost, string kbk);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/AddChargeFromPguJuridical", ReplyAction="http://tempuri.org/ISMEVService/AddChargeFromPguJuridicalResponse")]
    IS.DaldeNia.Platform.DAL.Common.SMEVServiceReference.AnswerForSharePoint AddChargeFromPguJuridical(string name, string address, string kpp, string inn, int inspectorateCode, string service, int cost, string kbk, string articleviolation);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/AddChargeFromSharePointJuridical", ReplyAction="http://tempuri.org/ISMEVService/AddChargeFromSharePointJuridicalResponse")]
    IS.DaldeNia.Platform.DAL.Common.SMEVServiceReference.AnswerForSharePoint AddChargeFromSharePointJuridical(string name, string address, string kpp, string inn, string inspectorate, string service, string cost, string kbk);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/AddChargeFromPguPhysicalWithOkato", ReplyAction="http://tempuri.org/ISMEVService/AddChargeFromPguPhysicalWithOkatoResponse")]
    IS.DaldeNia.Platform.DAL.Common.SMEVServiceReference.AnswerForSharePoint AddChargeFromPguPhysicalWithOkato(string surname, string name, string middlename, string address, int docCode, string serie, string number, string inn, string snils, int inspectorateCode, string service, int cost, string kbk, string articleviolation, string okato);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/AddChargeFromSharePointPhysicalWithOkato", ReplyAction="http://tempuri.org/ISMEVService/AddChargeFromSharePointPhysicalWithOkatoResponse")]
    IS.DaldeNia.Platform.DAL.Common.SMEVServiceReference.AnswerForSharePoint AddChargeFromSharePointPhysicalWithOkato(string surname, string name, string middlename, string address, string docType, string serie, string number, string inn, string snils, string service, string inspectorate, string cost, string kbk, string okato, System.Nullable<int> inspectorateCode);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/AddChargeFromPguJuridicalWithOkato", ReplyAction="http://tempuri.org/ISMEVService/AddChargeFromPguJuridicalWithOkatoResponse")]
    IS.DaldeNia.Platform.DAL.Common.SMEVServiceReference.AnswerForSharePoint AddChargeFromPguJuridicalWithOkato(string name, string address, string kpp, string inn, int inspectorateCode, string service, int cost, string kbk, string articleviolation, string okato);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/AddChargeFromSharePointJuridicalWithOkato", ReplyAction="http://tempuri.org/ISMEVService/AddChargeFromSharePointJuridicalWithOkatoResponse")]
    IS.DaldeNia.Platform.DAL.Common.SMEVServiceReference.AnswerForSharePoint AddChargeFromSharePointJuridicalWithOkato(string name, string address, string kpp, string inn, string inspectorate, string service, string cost, string kbk, string okato, System.Nullable<int> inspectorateCode);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetInspectorates", ReplyAction="http://tempuri.org/ISMEVService/GetInspectoratesResponse")]
    string[] GetInspectorates();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetDocumentTypes", ReplyAction="http://tempuri.org/ISMEVService/GetDocumentTypesResponse")]
    string[] GetDocumentTypes();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetServices", ReplyAction="http://tempuri.org/ISMEVService/GetServicesResponse")]
    IS.DaldeNia.Platform.DAL.Common.SMEVServiceReference.SMEVServiceParsedService[] GetServices();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetVersion", ReplyAction="http://tempuri.org/ISMEVService/GetVersionResponse")]
    string GetVersion();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetArticleViolations", ReplyAction="http://tempuri.org/ISMEVService/GetArticleViolationsResponse")]
    string[] GetArticleViolations(bool isFL);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/RequestServiceCatalog", ReplyAction="http://tempuri.org/ISMEVService/RequestServiceCatalogResponse")]
    int RequestServiceCatalog();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/AddClientSignedServiceCatalog", ReplyAction="http://tempuri.org/ISMEVService/AddClientSignedServiceCatalogResponse")]
    void AddClientSignedServiceCatalog(string signedXml);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/ClientRequestQuittanceChargeStatus", ReplyAction="http://tempuri.org/ISMEVService/ClientRequestQuittanceChargeStatusResponse")]
    string ClientRequestQuittanceChargeStatus(string signedXml);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/GetFile", ReplyAction="http://tempuri.org/ISMEVService/GetFileResponse")]
    System.IO.Stream GetFile(string path, IS.DaldeNia.Platform.Core.Data.Consts.EnumFileModelType enumFileModelType);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/SendFile", ReplyAction="http://tempuri.org/ISMEVService/SendFileResponse")]
    string SendFile(byte[] byteArray, string operationType, string extention, IS.DaldeNia.Platform.Core.Data.Consts.EnumFileModelType enumFileModelType);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISMEVService/SendFileWithDocumentType", ReplyAction="http://tempuri.org/ISMEVService/SendFileWithDocumentTypeResponse")]
    string SendFileWithDocumentType(byte[] byteArray, string objectType, string extention, IS.DaldeNia.Platform.Core.Data.Consts.EnumFileModelType fileType, string pguId);
}
}
